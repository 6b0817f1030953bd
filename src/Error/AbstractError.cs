/*
 * Supplies the shared behaviour of error objects: subclasses provide the topic, message code,
 * messages and sender, and the base derives the localization key, display style and fatality from
 * the topic and the code. By default the support link is null and does not open by itself.
 */
using System;

namespace UICore.Code.Error
{
    public abstract class AbstractError : Error
    {
        public virtual Uri SupportUri
        {
            get { return null; }
        }

        public virtual string LocalizationKey
        {
            get
            {
                // Uses the enum member name, so unknown_generic_error gives
                // "error.unknown_generic_error".
                return "error." + MessageCodeString;
            }
        }

        public virtual ErrorVisualization Visualization
        {
            get
            {
                // Checked first so that a canceled workload shows a notification, even though its
                // Workload topic would otherwise choose the modal dialog.
                if (MessageCode == MessageCodeEnum.workload_canceled)
                    return ErrorVisualization.Notification;
                if (Topic == ErrorTopic.Workload || Topic == ErrorTopic.Initialization || MessageCode == MessageCodeEnum.unknown_generic_error)
                    return ErrorVisualization.ModalDialogBox;
                return ErrorVisualization.Notification;
            }
        }

        public virtual bool IsFatal
        {
            get {
                // Only the Initialization topic is fatal; the message code plays no part here.
                if (Topic == ErrorTopic.Initialization)
                    return true;
                return false;
            }
        }

        protected abstract MessageCodeEnum MessageCode
        {
            get;
        }

        public String MessageCodeString
        {
            get
            {
                return Enum.GetName(typeof(MessageCodeEnum), MessageCode);
            }
        }

        public String TopicString
        {
            get
            {
                return Enum.GetName(typeof(ErrorTopic), Topic);
            }
        }

        public abstract ErrorTopic Topic
        {
            get;
        }

        public abstract string ShortHelpfulMessage
        {
            get;
        }

        public abstract string LongDetailedError
        {
            get;
        }

        public abstract string Sender
        {
            get;
        }

        public virtual bool IsSupportUriAutoOpen
        {
            get
            {
                return false;
            }
        }
    }
}
