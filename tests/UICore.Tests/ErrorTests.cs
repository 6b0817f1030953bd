/*
 * Exercises the shared error handler and the error types. SimpleErrorHandler.Instance raises only
 * the first error of each topic until that topic is cleared, still writes every handled error to a
 * log file, and stops raising or clearing after DeinitializeApp. The other tests check how each
 * error type derives its visualization, fatality, localization key, topic and message code, and
 * how ErrorMessageUtil picks codes and setting names out of message text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Minotec.BenchmarkUtility;
using UICore.Code;
using UICore.Code.Error;
using Xunit;

namespace UICore.Tests
{
    [Collection("UICore")]
    public class ErrorTests
    {
        [Fact]
        public void OnlyTheFirstErrorOfATopicIsRaisedUntilItIsClearedAndAllAreLogged()
        {
            // The folder under the user's Personal folder is created here so that it exists; the
            // log read at the end lives in it.
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "3DMark");
            Directory.CreateDirectory(folder);
            ErrorHandler handler = SimpleErrorHandler.Instance;
            var raised = new List<Error>();
            var cleared = new List<Error>();
            // The singleton's events feed these lists, and the Add method groups record every
            // raised and cleared error in order.
            handler.OnError += raised.Add;
            handler.OnErrorCleared += cleared.Add;

            var first = new GeneralError(this, MessageCodeEnum.result_load_failed, "first general", "detail");
            var second = new GeneralError(this, MessageCodeEnum.saving_results_failed, "second general", "detail");
            var workload = new WorkloadError(this, MessageCodeEnum.workload_canceled, "canceled", "detail");
            handler.Handle(first);
            handler.Handle(second);
            handler.Handle(workload);
            // second shares the General topic with first, so it is held back; workload has its own
            // topic, so it is raised.
            Assert.Equal(new Error[] { first, workload }, raised);

            handler.ClearErrors(ErrorTopic.General);
            // Clearing twice reports first only once, because the second call finds no active
            // General error.
            handler.ClearErrors(ErrorTopic.General);
            Assert.Equal(new Error[] { first }, cleared);
            // After the clear the General topic is free again, so second is now raised.
            handler.Handle(second);
            Assert.Equal(new Error[] { first, workload, second }, raised);

            // After DeinitializeApp nothing more is raised or cleared: the counts stay at three
            // raised and one cleared, even though second was still active.
            handler.DeinitializeApp();
            handler.ClearErrors(ErrorTopic.General);
            handler.ClearErrors(ErrorTopic.Workload);
            handler.Handle(first);
            handler.ClearErrors(ErrorTopic.General);
            Assert.Equal(3, raised.Count);
            Assert.Single(cleared);

            // FileShare.ReadWrite lets the log be read while another handle may still hold it open
            // for writing.
            using (var log = new StreamReader(new FileStream(Path.Combine(folder, "3dmarkerror.txt"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                string text = log.ReadToEnd();
                // The second general error was not raised, but it is logged.
                Assert.Contains("Short message: second general", text);
                Assert.Contains("Error localization key: error.workload_canceled", text);
                Assert.Contains("Short message: first general", text);
            }
        }

        [Fact]
        public void VisualizationAndFatalityFollowTopicAndCode()
        {
            var canceled = new WorkloadError(this, MessageCodeEnum.workload_canceled, "s", "d");
            // For workload errors the code decides the visualization: canceled is a notification,
            // while window_focus_lost needs a modal dialog.
            Assert.Equal(ErrorVisualization.Notification, canceled.Visualization);
            Assert.Equal("error.workload_canceled", canceled.LocalizationKey);
            Assert.Equal("Workload", canceled.TopicString);
            Assert.Equal(ErrorVisualization.ModalDialogBox, new WorkloadError(this, MessageCodeEnum.window_focus_lost, "s", "d").Visualization);
            Assert.False(canceled.IsFatal);

            var initialization = new InitializationError(this, MessageCodeEnum.dx9_hardware_required, "s", "d");
            Assert.Equal(ErrorVisualization.ModalDialogBox, initialization.Visualization);
            Assert.True(initialization.IsFatal);

            Assert.Equal(ErrorVisualization.Notification, new GeneralError(this, MessageCodeEnum.result_load_failed, "s", "d").Visualization);
            // The constructor that takes an exception gives an unknown generic error that is modal
            // but not fatal.
            var unknown = new GeneralError(this, MessageCodeEnum.unknown_generic_error, "s", new InvalidOperationException("x"));
            Assert.Equal(ErrorVisualization.ModalDialogBox, unknown.Visualization);
            Assert.False(unknown.IsFatal);
            // Wraps the event args of an unhandled exception, and the exception's message appears
            // in LongDetailedError.
            var unhandled = new ErrorUnhandledException(this, new UnhandledExceptionEventArgs(new Exception("boom"), false));
            Assert.Equal(ErrorVisualization.ModalDialogBox, unhandled.Visualization);
            Assert.Contains("boom", unhandled.LongDetailedError);
        }

        [Fact]
        public void ConnectionFailureWhileOnlyValidatingIsAnOnlineValidationFailure()
        {
            // Under these instructions a connection failure is reported with the code
            // online_validation_failed, as a notification, and no support address is opened
            // automatically.
            var validateOnly = new OnlineValidationError(this, MessageCodeEnum.connection_to_3dmark_com_failed, "s", "d",
                new OnlineInstructions(ServerChoice.Public, true, false, false));
            Assert.Equal("online_validation_failed", validateOnly.MessageCodeString);
            Assert.False(validateOnly.IsSupportUriAutoOpen);
            Assert.Equal(ErrorVisualization.Notification, validateOnly.Visualization);

            // With its own support address and default instructions, the original code stays and
            // the address is opened automatically.
            var withView = new OnlineValidationError(this, MessageCodeEnum.connection_to_3dmark_com_failed, "s", "d",
                new Uri("http://www.results.example/help"), new OnlineInstructions());
            Assert.Equal("connection_to_3dmark_com_failed", withView.MessageCodeString);
            Assert.True(withView.IsSupportUriAutoOpen);
            Assert.Equal("OnlineValidation", withView.TopicString);
        }

        [Fact]
        public void ErrorMessagesAreRecognisedByTheirCodes()
        {
            // The code is found inside a longer message, and null gives false instead of an
            // exception.
            Assert.True(ErrorMessageUtil.IsFocusLostError("error: window_focus_lost at 3"));
            Assert.False(ErrorMessageUtil.IsFocusLostError(null));
            Assert.True(ErrorMessageUtil.IsCustomSettingInDefaultRunError("setting_not_supported_in_default_run"));
            Assert.False(ErrorMessageUtil.IsCustomSettingInDefaultRunError("window_focus_lost"));
            // GetSetting takes the word that follows Setting in the message and returns an empty
            // string when no such word is found.
            Assert.Equal("max_af_anisotropy", ErrorMessageUtil.GetSetting("Setting max_af_anisotropy is invalid"));
            Assert.Equal("", ErrorMessageUtil.GetSetting("no such thing"));
        }
    }
}
