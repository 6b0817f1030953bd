using System;

namespace UICore.Code.Error
{
    /// <summary>
    /// Describes one reportable error. ErrorHandler.ClearErrors selects which errors to remove by
    /// Topic, and IsFatal decides whether a later run can recover.
    /// </summary>
    public interface Error
    {
        /// <summary>
        /// Get the localization key of the error that can be used to look up strings from resource file.
        /// </summary>
        String LocalizationKey { get; }

        /// <summary>
        /// Get the topic of the error.
        /// </summary>
        ErrorTopic Topic { get; }

        /// <summary>
        /// Get the visualisation type of the error.
        /// </summary>
        ErrorVisualization Visualization { get; }

        /// <summary>
        /// Get the short user-friendly message of the error.
        /// </summary>
        String ShortHelpfulMessage { get; }

        /// <summary>
        /// Get the long message with details on the error.
        /// </summary>
        String LongDetailedError { get; }

        /// <summary>
        /// Get support page URI for fixing the problem.
        /// </summary>
        Uri SupportUri { get; }

        /// <summary>
        /// Get source of the error. Mainly used for debugging purposes.
        /// </summary>
        String Sender { get; }

        /// <summary>
        /// Get a value indicating error severity. Error is recoverable
        /// a later run, if and only if this value is false.
        /// </summary>
        bool IsFatal { get; }

        /// <summary>
        /// Message code in text form, kept apart from LocalizationKey.
        /// </summary>
        String MessageCodeString { get; }

        /// <summary>
        /// Topic in text form, next to the typed Topic property.
        /// </summary>
        String TopicString { get; }

        /// <summary>
        /// Open default browser to support page if this property is true.
        /// </summary>
        bool IsSupportUriAutoOpen { get; }

    }
}
