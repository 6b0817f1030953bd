/*
 * Carries an error raised during start-up with a caller-chosen message code, short message and
 * detailed text, the detailed text given directly or taken from an exception. Its Initialization
 * topic makes the base class treat it as fatal and show it in a modal dialog, unless the code is
 * workload_canceled, which still gives a notification.
 */
using System;

namespace UICore.Code.Error
{
    public class InitializationError : AbstractError
    {
        private String shortMessage;
        private String detailedMessage;
        private MessageCodeEnum messageCode;
        private object sender;

        public InitializationError(object sender, MessageCodeEnum messageCode, String shortMessage, Exception e)
        {
            this.messageCode = messageCode;
            this.shortMessage = shortMessage;
            // The exception's text is captured once at construction; the exception object itself
            // is not kept.
            this.detailedMessage = e.ToString();
            this.sender = sender;
        }

        public InitializationError(object sender, MessageCodeEnum messageCode, String shortMessage, String detailedMessage)
        {
            this.messageCode = messageCode;
            this.shortMessage = shortMessage;
            this.detailedMessage = detailedMessage;
            this.sender = sender;
        }
        
        public override ErrorTopic Topic
        {
            get { return ErrorTopic.Initialization; }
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
