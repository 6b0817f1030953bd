/*
 * Groups errors so that ErrorHandler.ClearErrors can remove every error of one topic.
 */
namespace UICore.Code.Error
{
    public enum ErrorTopic
    {
        Initialization,
        General,
        Workload,
        OnlineValidation
    }
}
