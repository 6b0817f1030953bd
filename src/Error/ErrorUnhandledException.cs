/*
 * Wraps the arguments of an unhandled-exception event as a general error with the unknown generic
 * code, which the base class shows in a modal dialog.
 */
using System;

namespace UICore.Code.Error
{
    public class ErrorUnhandledException : AbstractError
    {
        private UnhandledExceptionEventArgs unhandledExceptionEventArgs;
        private object sender;
        private MessageCodeEnum messageCode;

        public ErrorUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // The code is set only here, so the localization key is always
            // "error.unknown_generic_error".
            messageCode = MessageCodeEnum.unknown_generic_error;
            this.sender = sender;
            unhandledExceptionEventArgs = e;
        }

        public override ErrorTopic Topic
        {
            get { return ErrorTopic.General; }
        }

        public override string ShortHelpfulMessage
        {
            get { return "Unexpected error"; }
        }

        public override string LongDetailedError
        {
            // Combines the exception object's text with the event arguments' own text, separated
            // by a newline.
            get { return unhandledExceptionEventArgs.ExceptionObject.ToString() + "\n" + unhandledExceptionEventArgs.ToString(); }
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
