/*
 * Builds localized support and upgrade URIs and opens them. Every built URI is the base, then the
 * topic, optionally a slash and a detail code, then a question mark and the current locale
 * attribute from LocaleHolder. The Open methods pass the result to OpenUri.
 */
using System;
using System.Diagnostics;
using UICore.Code.Error;

namespace UICore.Code
{
    public class UriUtility
    {
        private static readonly string BaseUpgradeUri = "http://www.benchmark-vendor.example/store/benchmark";
        private static readonly string BaseHelpUri = "http://www.benchmark-vendor.example/support/benchmark/";


        public static Uri GetSupportUri(Error.Error error)
        {
            // An error's own SupportUri, when set, is returned unchanged and gets no locale
            // attribute; otherwise the URI is built from the error's topic and message code
            // strings.
            Uri uri = error.SupportUri;

            if (uri == null)
            {
                return new Uri(BaseHelpUri + error.TopicString + "/" + error.MessageCodeString + "?" + LocaleHolder.Instance.CurrentLocaleUriAttribute);
            }
            else
            {
                return uri;
            }
        }

        public static Uri GetSupportUri(HelpTopic helpTopic)
        {
            // Enum.GetName gives the member name, so a topic value X becomes the path segment X.
            string topic = Enum.GetName(typeof(HelpTopic), helpTopic);
            Uri supportUri = new Uri(BaseHelpUri + topic + "?" + LocaleHolder.Instance.CurrentLocaleUriAttribute);
            return supportUri;
        }

        public static Uri GetSupportUri(HelpTopic helpTopic, string detailCode)
        {
            string topic = Enum.GetName(typeof(HelpTopic), helpTopic);
            Uri supportUri = new Uri(BaseHelpUri + topic + "/" + detailCode + "?" + LocaleHolder.Instance.CurrentLocaleUriAttribute);
            return supportUri;
        }

        public static void OpenSupportUri(Error.Error error)
        {
            OpenUri(GetSupportUri(error));
        }

        public static void OpenUpgradeUri()
        {
            Uri upgradeUri = new Uri(BaseUpgradeUri + "?" + LocaleHolder.Instance.CurrentLocaleUriAttribute);
            OpenUri(upgradeUri);
        }

        public static void OpenSupportUri(HelpTopic helpTopic)
        {
            OpenUri(GetSupportUri(helpTopic));
        }

        public static void OpenSupportUri(HelpTopic helpTopic, string detailCode)
        {
            OpenUri(GetSupportUri(helpTopic, detailCode));
        }

        public static void OpenUri(Uri uri)
        {
            // UseShellExecute hands the URI string to the operating system shell, which opens it
            // with the default handler for its scheme instead of running it as a program.
            Process process = new Process();
            process.StartInfo.UseShellExecute = true;
            process.StartInfo.FileName = uri.ToString();
            process.Start();

        }
    }
}
