/*
 * Stores the error's messages, sender, optional link and instructions, then lets FudgeMessageCode
 * rewrite the message code before the base class derives the localization key and display style
 * from it. The OnlineValidation topic makes it non-fatal, and it shows as a notification unless
 * its code is unknown_generic_error.
 */
using System;

namespace UICore.Code.Error
{
    /// <summary>
    /// An error from online result validation. It can carry its own support link, and the instructions
    /// decide whether that link opens by itself.
    /// </summary>
    public class OnlineValidationError : AbstractError
    {
        private String shortMessage;
        private String detailedMessage;
        private MessageCodeEnum messageCode;
        private Object sender;
        private Uri tailoredSupportUri;
        /// <summary>
        /// Read by IsSupportUriAutoOpen and, when the code is the connection-failure code, by
        /// FudgeMessageCode, so a null value throws at those points.
        /// </summary>
        private OnlineInstructions onlineInstructions;

        public OnlineValidationError(object sender, MessageCodeEnum messageCode, String shortMessage, Exception e, OnlineInstructions onlineInstructions)
        {
            this.messageCode = messageCode;
            this.shortMessage = shortMessage;
            this.detailedMessage = e.ToString();
            this.sender = sender;
            this.onlineInstructions = onlineInstructions;
            FudgeMessageCode();
        }

        public OnlineValidationError(object sender, MessageCodeEnum messageCode, String shortMessage, String detailedMessage, OnlineInstructions onlineInstructions)
        {
            this.messageCode = messageCode;
            this.shortMessage = shortMessage;
            this.detailedMessage = detailedMessage;
            this.sender = sender;
            this.onlineInstructions = onlineInstructions;
            FudgeMessageCode();
        }

        public OnlineValidationError(object sender, MessageCodeEnum messageCode, String shortMessage, String detailedMessage, Uri tailoredSupportUri, OnlineInstructions onlineInstructions)
        {
            this.messageCode = messageCode;
            this.shortMessage = shortMessage;
            this.detailedMessage = detailedMessage;
            this.sender = sender;
            this.tailoredSupportUri = tailoredSupportUri;
            this.onlineInstructions = onlineInstructions;
            FudgeMessageCode();
        }

        /// <summary>
        /// When the connection-failure code arrives and the instructions ask only for validation,
        /// the code becomes online_validation_failed, which also changes the localization key. It
        /// runs last in each constructor because it needs onlineInstructions already assigned.
        /// </summary>
        private void FudgeMessageCode()
        {
            if (messageCode == MessageCodeEnum.connection_to_3dmark_com_failed
                && onlineInstructions.IsOnlyValidation)
            {
                messageCode = MessageCodeEnum.online_validation_failed;
            }
        }

        public override ErrorTopic Topic
        {
            get { return ErrorTopic.OnlineValidation; }
        }

        public override string ShortHelpfulMessage
        {
            get { return shortMessage; }
        }

        public override string LongDetailedError
        {
            get { return detailedMessage; }
        }

        protected override MessageCodeEnum MessageCode
        {
            get
            {
                return messageCode;
            }
        }

        public override string Sender
        {
            get { return sender.ToString(); }
        }

        public override Uri SupportUri
        {
            get
            {
                // Null unless the constructor that takes a tailored link was used.
                return tailoredSupportUri;
            }
        }

        public override bool IsSupportUriAutoOpen
        {
            get
            {
                // Follows the instructions' ViewOnline flag, whether or not a link was given.
                return onlineInstructions.ViewOnline;
            }
        }
    }
}
