using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Resources;

namespace UICore.Code.Error
{
    /// <summary>
    /// Singleton error sink. Every error is logged, but only the first error per topic is kept and
    /// raised until that topic is cleared. Public members lock on the instance.
    /// </summary>
    public class SimpleErrorHandler : ErrorHandler
    {
        private static readonly ErrorHandler instance = new SimpleErrorHandler();

        private event ErrorEventHandler onError;
        private event ErrorEventHandler onErrorCleared;
        private bool useDebugWrite;
        private StreamWriter logWriter;

        public static ErrorHandler Instance { get { return instance; } }

        /// <summary>
        /// Holds at most one error per topic. A second error in the same topic is logged only.
        /// </summary>
        private readonly Dictionary<ErrorTopic, Error> lastError = new Dictionary<ErrorTopic, Error>();

        public event ErrorEventHandler OnError
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { onError += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { onError -= value; }
        }

        public event ErrorEventHandler OnErrorCleared
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { onErrorCleared += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { onErrorCleared -= value; }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void ClearErrors(ErrorTopic topic)
        {
            if (HasErrorByTopic(topic))
            {
                Error error = lastError[topic];
                lastError.Remove(topic);
                if (onErrorCleared != null)
                {
                    onErrorCleared(error);
                }
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private SimpleErrorHandler()
        {
        }

        /// <summary>
        /// Tries the fixed file name first, then a timestamped name. If both fail, logWriter stays
        /// null and every later write fails inside its own catch.
        /// </summary>
        private void TryToOpenLogFile()
        {
            try
            {
                string logFileName = "3dmarkerror.txt";
                OpenLogFile(logFileName);
            }
            catch (Exception )
            {
                try
                {
                    string logFileName = "3dmarkerror-" + DateTime.Now.ToString("yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture) + ".txt";
                    OpenLogFile(logFileName);
                }
                catch (Exception )
                {
                    // Ignore. Should not even show error because this is only internal thing for debugging.
                }
            }
        }

        /// <summary>
        /// FileMode.Create truncates an existing log. The 3DMark folder must already exist, or the
        /// open throws. ReadWrite sharing lets the file be read while it is open.
        /// </summary>
        private void OpenLogFile(string logFileName)
        {
            var dir = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            string filePath = System.IO.Path.Combine(dir, "3DMark", logFileName);
            FileInfo f = new FileInfo(filePath);
            logWriter = new StreamWriter(f.Open(FileMode.Create, FileAccess.Write, FileShare.ReadWrite));
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Handle(Error error)
        {
            // Logging happens before the topic check, so duplicate errors still reach the file.
            TryToWriteErrorToLog(error);

            try
            {
                if (!HasErrorByTopic(error.Topic))
                {
                    lastError.Add(error.Topic, error);

                    if (onError != null)
                    {
                        onError(error);
                    }
                }

            }
            catch (Exception exception)
            {
                // A failing handler is logged rather than passed on. The error stays recorded for
                // its topic.
                TryToWriteErrorToLog(new GeneralError(this, MessageCodeEnum.unknown_generic_error, "Exception while handling error", exception));
            }
        }

        private bool HasErrorByTopic(ErrorTopic topic)
        {
            return lastError.ContainsKey(topic);
        }

        /// <summary>
        /// Drops all listeners so later errors are only logged. useDebugWrite is set but not read
        /// here.
        /// </summary>
        public void DeinitializeApp()
        {
            try
            {
                useDebugWrite = true;
                onError = null;
                onErrorCleared = null;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Each field is written in its own try block, so a getter that throws, such as Sender with
        /// a null sender, does not lose the remaining lines.
        /// </summary>
        private void TryToWriteErrorToLog(Error error)
        {
            if (logWriter == null)
            {
                TryToOpenLogFile();
            }

            try
            {
                logWriter.WriteLine("\n\n" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss ") + " Error object type: " + error.GetType());
                logWriter.Flush();
            }
            catch (Exception)
            {
                // Ignore. Should not even show error because this is only internal thing for debugging.
            }
            try
            {
                logWriter.WriteLine("Error topic: " + error.Topic.ToString());
                logWriter.Flush();
            }
            catch (Exception)
            {
                // Ignore. Should not even show error because this is only internal thing for debugging.
            }

            try
            {
                logWriter.WriteLine("Error localization key: " + error.LocalizationKey);
                logWriter.Flush();
            }
            catch (Exception)
            {
                // Ignore. Should not even show error because this is only internal thing for debugging.
            }

            try
            {
                logWriter.WriteLine("Short message: " + error.ShortHelpfulMessage);
                logWriter.Flush();
            }
            catch (Exception)
            {
                // Ignore. Should not even show error because this is only internal thing for debugging.
            }

            try
            {
                logWriter.WriteLine("LongDetailedError: " + error.LongDetailedError);
                logWriter.Flush();
            }
            catch (Exception)
            {
                // Ignore. Should not even show error because this is only internal thing for debugging.
            }

            try
            {
                logWriter.WriteLine("Sender object: " + error.Sender);
            }
            catch (Exception)
            {
                // Ignore. Should not even show error because this is only internal thing for debugging.
            }

            try
            {
                logWriter.WriteLine("SupportUrl: " + error.SupportUri);
            }
            catch (Exception)
            {
                // Ignore. Should not even show error because this is only internal thing for debugging.
            }
            try
            {
                logWriter.Flush();
            }
            catch (Exception)
            {
                // Ignore. Should not even show error because this is only internal thing for debugging.
            }
        }
    }
}
