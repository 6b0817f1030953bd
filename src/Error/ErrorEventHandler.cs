/*
 * Callback type for ErrorHandler's OnError and OnErrorCleared events, carrying the Error.
 */
namespace UICore.Code.Error
{
    public delegate void ErrorEventHandler(Error error);
}
