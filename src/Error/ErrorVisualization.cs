/*
 * Selects how an error is shown: as a modal dialog or as a notification.
 */
namespace UICore.Code.Error
{
    public enum ErrorVisualization
    {
        ModalDialogBox,
        Notification
    }
}
