/*
 * Carries a general-topic error with a caller-chosen message code, short message and detailed
 * text, the detailed text given directly or taken from an exception. With the General topic it is
 * never fatal, and it shows as a notification unless its code is unknown_generic_error.
 */
using System;

namespace UICore.Code.Error
{
    public class GeneralError : AbstractError
    {
        private String shortMessage;
        private String detailedMessage;
        private MessageCodeEnum messageCode;
        private object sender;

        public GeneralError(object sender, MessageCodeEnum messageCode, String shortMessage, Exception e)
        {
            this.messageCode = messageCode;
            this.shortMessage = shortMessage;
            // The exception's text, stack trace included, is captured once here; later changes to
            // the exception object are not reflected.
            this.detailedMessage = e.ToString();
            this.sender = sender;
        }

        public GeneralError(object sender, MessageCodeEnum messageCode, String shortMessage, String detailedMessage)
        {
            this.messageCode = messageCode;
            this.shortMessage = shortMessage;
            this.detailedMessage = detailedMessage;
            this.sender = sender;
        }

        public override ErrorTopic Topic
        {
            get { return ErrorTopic.General; }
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
    }
}
