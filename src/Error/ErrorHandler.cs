namespace UICore.Code.Error
{
    /// <summary>
    /// Handles reporting and visualisation of errors.
    /// </summary>
    public interface ErrorHandler
    {
        /// <summary>
        /// Removes error messages set earlier by Handle(), where Error.Topic equals to the given topic.
        /// </summary>
        /// <param name="topic"></param>
        void ClearErrors(ErrorTopic topic);

        /// <summary>
        /// Handle the error by setting the error message to be visible to the user.
        /// </summary>
        /// <param name="error"></param>
        void Handle(Error error);

        /// <summary>
        /// Both events hand subscribers the Error concerned through ErrorEventHandler.
        /// </summary>
        event ErrorEventHandler OnError;

        event ErrorEventHandler OnErrorCleared;

        void DeinitializeApp();

    }
}
