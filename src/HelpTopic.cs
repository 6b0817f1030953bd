/*
 * Identifies help topics by UI area; NotificationBar is the zero default.
 */
namespace UICore.Code
{
    public enum HelpTopic
    {
        NotificationBar,
        ResultDetailsView,
        OfflineValidation,
        WorkloadError,
        WorkloadCancel,
        SubmitComplete,
        HelpTab,
        ResultBox
    };
}
