/*
 * Holds one benchmark result through an IResultPackage and exposes values derived from it.
 * BuildResult or Load fills the package, then ExtractOffLineInfo parses its result XML into
 * OfflineXml, Results, display strings and ResultGuid; Save, Clear and Reparse work on the same
 * package. Post uses ResultGuid to look up an already stored run over HTTP. Only when that lookup
 * yields no landing URL and validation is requested does Post upload the package, poll until the
 * upload ends and open the returned page. Online failures are stored in LastOnlineValidationError,
 * passed to SimpleErrorHandler and then thrown, while the static dialog helpers pick file paths
 * and move the process's current directory.
 */
using System;
using System.Xml;
using Minotec.BenchmarkUtility;
using UICore.Code.Error;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Net;
using System.Threading;
using System.Diagnostics;
using Microsoft.Win32;
using System.Globalization;

namespace UICore.Code
{
    public class ResultManager
    {
        /// <summary>
        /// Created in the constructor and never reassigned; every result property reads through it,
        /// so Clear and Load change what those properties return.
        /// </summary>
        IResultPackage m_ResultPackage;

        /// <summary>
        /// Page to open for the result, taken from the lookup's landingUri or from the post
        /// response; null means none is known, and Post uses that null to decide whether an upload
        /// is needed.
        /// </summary>
        string ViewResultOnlineUrl { get; set; }

        public Error.Error LastOnlineValidationError { get; private set; }

        /// <summary>
        /// Set true by BuildResult and Load, false by Clear.
        /// </summary>
        bool m_HasResult;

        /// <summary>
        /// Parsed JObject from the lookup, read through dynamic access; reset to null at the start
        /// of each lookup and left null after a 404 or a failure.
        /// </summary>
        public dynamic BenchmarkRunJson { get; private set; }

        /// <summary>
        /// Rebuilt from Result by every ExtractOffLineInfo call, together with Results, the OffLine
        /// strings and ResultGuid.
        /// </summary>
        public XmlDocument OfflineXml { get; set; }

        public Results Results { get; private set; }

        public string OffLineGpuInfo { get; private set; }

        public string OffLineCpuInfo { get; private set; }

        public string OffLineTime { get; private set; }

        public string Result
        {
            get
            {
                return m_ResultPackage.Result;
            }
        }

        public string MonitoringCsv
        {
            get
            {
                return m_ResultPackage.MonitoringCsv;
            }
        }

        public byte[] SystemInfo
        {
            get
            {
                return m_ResultPackage.SystemInfoData;
            }
        }

        public bool HasResult
        {
            get
            {
                return m_HasResult;
            }
        }

        /// <summary>
        /// Read from the result_id info entry; the online lookup queries by it, so a result must be
        /// built or loaded before Post.
        /// </summary>
        public Guid ResultGuid { get; private set; }

        /// <summary>
        /// The package receives its product metadata and server URLs before any result is put into
        /// it.
        /// </summary>
        public ResultManager()
        {
            m_ResultPackage = BenchmarkUtilityFactory.CreateResultPackage();
            InitializeExporter();
        }

        /// <summary>
        /// Result must be stored before ExtractOffLineInfo runs, because that method parses Result
        /// rather than resultXml; the flag is already true if that parse throws.
        /// </summary>
        public void BuildResult(XmlDocument resultXml, ISystemInfo systemInfo, string monitoringData)
        {
            m_HasResult = true;
            m_ResultPackage.Result = resultXml.OuterXml;
            m_ResultPackage.MonitoringCsv = monitoringData;
            m_ResultPackage.ReadSystemInfo(systemInfo);
            ExtractOffLineInfo();
        }



        /// <summary>
        /// After clearing, product metadata and server URLs are applied again using the locale
        /// current at this moment. Derived properties such as Results and ResultGuid keep their
        /// last values.
        /// </summary>
        public void Clear()
        {
            m_ResultPackage.Clear();
            InitializeExporter();
            m_HasResult = false;
        }

        /// <summary>
        /// Unlike BuildResult, the flag is set only after extraction succeeds, so a file whose
        /// result XML cannot be parsed leaves HasResult unchanged.
        /// </summary>
        public void Load(string filename)
        {
            m_ResultPackage.Load(filename);
            ExtractOffLineInfo();
            m_HasResult = true;
        }


        /// <summary>
        /// Recomputes the derived properties from the package's current Result without touching
        /// HasResult.
        /// </summary>
        public void Reparse()
        {
            ExtractOffLineInfo();
        }

        public void Save(string filename)
        {
            m_ResultPackage.Save(filename);
        }

        /// <summary>
        /// HTTP 200 fills BenchmarkRunJson and ViewResultOnlineUrl, and a 404 leaves both null
        /// without an error. Any other status or a network failure records an online validation
        /// error and throws. Both fields are cleared first, so a failed or empty lookup never keeps
        /// values from an earlier call.
        /// </summary>
        private void AttemptLoadingBenchmarkRunJsonByGuid(OnlineInstructions onlineInstructions)
        {
            this.BenchmarkRunJson = null;
            this.ViewResultOnlineUrl = null;

            // The query carries ResultGuid's string form and the current locale attribute.
            string url = 
                "http://www.results.example/proxycon/api/v0001/3dm/benchmarkRun?resultUuid=" 
                    + this.ResultGuid.ToString() + "&" + LocaleHolder.Instance.CurrentLocaleUriAttribute;

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);

            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse) request.GetResponse();

                // A non-200 status arrives here only if GetResponse returns instead of throwing;
                // HttpWebRequest raises WebException for error statuses, and the catch sends those
                // to the same handler.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    HandleBmRunJsonOkResponse(response);
                }
                else
                {
                    HandleBmRunJsonProtocolError(response, onlineInstructions);
                }
            }
            catch (WebException ex)
            {
                // ProtocolError means the server answered, so ex.Response holds the status. Any
                // other status, such as a timeout or a failed name resolution, is recorded as a
                // network problem and rethrown.
                if (ex.Status == WebExceptionStatus.ProtocolError)
                {
                    HandleBmRunJsonProtocolError((HttpWebResponse)ex.Response, onlineInstructions);
                }
                else
                {
                    HandleOnlineValidationError(new OnlineValidationError(this, MessageCodeEnum.network_problem_to_3dmark_com,
                        "Connecting to www.results.example failed. Are you connected to network?", ex.ToString(), onlineInstructions));
                    throw ex;
                }
            }
        }


        /// <summary>
        /// Stores the error for callers before passing it to the shared handler.
        /// </summary>
        private void HandleOnlineValidationError(OnlineValidationError error)
        {
            LastOnlineValidationError = error;
            SimpleErrorHandler.Instance.Handle(error);
        }


        /// <summary>
        /// Called at the start of Post so errors from an earlier attempt don't outlive a new one.
        /// </summary>
        private void ClearOnlineValidationError()
        {
            SimpleErrorHandler.Instance.ClearErrors(ErrorTopic.OnlineValidation);
            LastOnlineValidationError = null;
        }


        private void HandleBmRunJsonOkResponse(HttpWebResponse response)
        {
            // The whole body is read before the response is closed.
            StreamReader streamReader = new System.IO.StreamReader(response.GetResponseStream());
            string retString = streamReader.ReadToEnd();
            response.Close();
            this.BenchmarkRunJson = Newtonsoft.Json.Linq.JObject.Parse(retString);
            // An empty landingUri is turned into null, so Post's null check treats it as no page.
            ViewResultOnlineUrl = BenchmarkRunJson.landingUri;
            if (ViewResultOnlineUrl != null && ViewResultOnlineUrl.Length == 0)
            {
                ViewResultOnlineUrl = null;
            }
        }

        private void HandleBmRunJsonProtocolError(HttpWebResponse response, OnlineInstructions onlineInstructions)
        {
            // A 404 means the server has no run for this GUID; this is not an error, and Post goes
            // on to the upload.
            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                response.Close();
                this.BenchmarkRunJson = null;
                return;
            }

            // Any other status is recorded with its code and description as detail. The response
            // is then closed and a generic exception thrown, which ends Post.
            HandleOnlineValidationError(new OnlineValidationError(this,
                MessageCodeEnum.connection_to_3dmark_com_failed,
                "Connecting to www.results.example failed. Please try again later. ",
                response.StatusCode + " " + response.StatusDescription, onlineInstructions));
            response.Close();
            throw new Exception("Connecting to www.results.example failed");
        }


        /// <summary>
        /// Throws when no online feature is enabled. The lookup runs first, and when it yields a
        /// page the upload is skipped. Otherwise nothing more happens unless Validate is set; in
        /// that case the package is posted to the chosen server and polled until done, and on
        /// success the run is looked up again and its page opened. Lookup errors propagate out of
        /// Post.
        /// </summary>
        public void Post(OnlineInstructions onlineInstructions)
        {
            if (!onlineInstructions.IsSomeOnlineFeatureEnabled)
            {
                throw new Exception("No online features enabled!");
            }

            ClearOnlineValidationError();

            AttemptLoadingBenchmarkRunJsonByGuid(onlineInstructions);
            if (this.ViewResultOnlineUrl != null)
            {
                ViewResultOnline(onlineInstructions);
                return;
            }

            if (!onlineInstructions.Validate)
            {
                return;
            }

            // Server and HideResult are set on the package before its Post call.
            m_ResultPackage.Server = onlineInstructions.ServerChoice;

            m_ResultPackage.HideResult = onlineInstructions.HideResult;

            m_ResultPackage.Post();

            // Blocks the calling thread until the package stops posting, checking every 10 ms with
            // no time limit.
            while (m_ResultPackage.IsPosting)
            {
                Thread.Sleep(10);
            }

            if (m_ResultPackage.GetPostSuccess())
            {
                // The second lookup refreshes BenchmarkRunJson for the posted run, and its
                // landingUri is then overwritten by the URL returned from the post.
                AttemptLoadingBenchmarkRunJsonByGuid(onlineInstructions);
                this.ViewResultOnlineUrl = m_ResultPackage.GetPostResponseUrl();
                ViewResultOnline(onlineInstructions);
            }
            else
            {
                // A non-empty response URL is attached to the error as a Uri. In both branches the
                // error is recorded and an exception carrying the post error text is thrown.
                string responseUrl = m_ResultPackage.GetPostResponseUrl();
                if (responseUrl != null && responseUrl != "")
                {
                    HandleOnlineValidationError(new OnlineValidationError(this,
                        MessageCodeEnum.connection_to_3dmark_com_failed,
                        "Posting result to www.results.example failed",
                        m_ResultPackage.GetPostError(), new Uri(responseUrl), onlineInstructions));
                    throw new Exception("Posting result to www.results.example failed: " + m_ResultPackage.GetPostError());
                }

                HandleOnlineValidationError(new OnlineValidationError(this,
                    MessageCodeEnum.connection_to_3dmark_com_failed,
                    "Posting result to www.results.example failed",
                    m_ResultPackage.GetPostError(), onlineInstructions));
                throw new Exception("Posting result to www.results.example failed: " + m_ResultPackage.GetPostError());
            }
        }

        /// <summary>
        /// Opens the page only when ViewOnline is set and the URL parses as an absolute http or
        /// https URI; a null, relative or other-scheme URL is skipped silently. UseShellExecute
        /// hands the URI to the shell, which opens it with the default handler for that scheme.
        /// </summary>
        private void ViewResultOnline(OnlineInstructions onlineInstructions)
        {
            if (onlineInstructions.ViewOnline)
            {
                Uri resultUri;
                if (!Uri.TryCreate(ViewResultOnlineUrl, UriKind.Absolute, out resultUri)
                    || (resultUri.Scheme != Uri.UriSchemeHttp && resultUri.Scheme != Uri.UriSchemeHttps))
                {
                    return;
                }

                Process proc = new Process();
                proc.StartInfo.UseShellExecute = true;
                proc.StartInfo.FileName = resultUri.AbsoluteUri;
                proc.Start();
            }
        }

        /// <summary>
        /// Returns the chosen path, or "" on cancel. Accepting moves the process-wide current
        /// directory to the file's folder, so the next dialog starts there and relative paths
        /// elsewhere resolve against it.
        /// </summary>
        static public string OpenFileDialog()
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

            dlg.Title = "Open 3DMark result file";
            dlg.Filter = "3DMark result files (*." + Id.FileNameExtension + ")" + "|*." + Id.FileNameExtension;
            dlg.InitialDirectory = System.IO.Directory.GetCurrentDirectory();

            if (dlg.ShowDialog() == true)
            {
                System.IO.Directory.SetCurrentDirectory(System.IO.Path.GetDirectoryName(dlg.FileName));
                return dlg.FileName;
            }
            return "";
        }

        /// <summary>
        /// The current directory follows the first chosen file, and FileNames is returned whether
        /// or not the dialog was accepted.
        /// </summary>
        static public string[] OpenFilesDialog()
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

            dlg.Title = "Open 3DMark result file";
            dlg.Filter = "3DMark result files (*." + Id.FileNameExtension + ")" + "|*." + Id.FileNameExtension;
            dlg.Multiselect = true;
            dlg.InitialDirectory = System.IO.Directory.GetCurrentDirectory();

            if (dlg.ShowDialog() == true)
            {
                System.IO.Directory.SetCurrentDirectory(System.IO.Path.GetDirectoryName(dlg.FileNames[0]));
            }

            return dlg.FileNames;
        }

        /// <summary>
        /// Suggests the name default with the result extension and returns the chosen path, or ""
        /// on cancel; accepting moves the current directory the same way OpenFileDialog does.
        /// </summary>
        static public string SaveFileDialog()
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();

            dlg.Title = "Save 3DMark result file";
            dlg.Filter = "3DMark result files (*." + Id.FileNameExtension + ")" + "|*." + Id.FileNameExtension;
            dlg.FileName = "default." + Id.FileNameExtension;
            dlg.InitialDirectory = System.IO.Directory.GetCurrentDirectory();
            if (dlg.ShowDialog() == true)
            {
                System.IO.Directory.SetCurrentDirectory(System.IO.Path.GetDirectoryName(dlg.FileName));
                return dlg.FileName;
            }
            return "";
        }

        /// <summary>
        /// Each ServerChoice maps to a receiver URL ending in the locale attribute read now, so a
        /// later locale change reaches these URLs only after Clear calls this method again.
        /// </summary>
        private void InitializeExporter()
        {
            m_ResultPackage.ProductId = "3DMark for Windows";
            m_ResultPackage.ProductVersion = VersionNumbers.Instance.UiVersion;
            m_ResultPackage.ResultVersion = "3";
            m_ResultPackage.CustomVersion = "0";
            m_ResultPackage.SystemInfoVersion = VersionNumbers.Instance.SystemInfoVersion;

            m_ResultPackage.SetUrl(ServerChoice.Dev, "http://127.0.0.1/receiver/3dm?" + LocaleHolder.Instance.CurrentLocaleUriAttribute);
            m_ResultPackage.SetUrl(ServerChoice.Professional, "http://dev.results.example/receiver/3dm?hackUuidToBeUnique=1" + "&" + LocaleHolder.Instance.CurrentLocaleUriAttribute);
            m_ResultPackage.SetUrl(ServerChoice.Public, "http://www.results.example/receiver/3dm?" + LocaleHolder.Instance.CurrentLocaleUriAttribute);
        }

        /// <summary>
        /// Returns "" both when nothing matches and when the match is empty, so callers can't tell
        /// those cases apart. With a path starting with //, the whole document is searched whatever
        /// node is passed.
        /// </summary>
        static private string ExtractInnerXml(XmlNode node, string xpath)
        {
            XmlNode xmlNode = node.SelectSingleNode(xpath);
            if (xmlNode == null)
            {
                return "";
            }
            return xmlNode.InnerXml;
        }

        /// <summary>
        /// name is placed inside a double-quoted XPath literal. A missing primary_result gives "-";
        /// otherwise "1,5" becomes "1.5", parses to 1.5 and prints as 1.50 in two-decimal form
        /// using the current culture.
        /// </summary>
        static private string ExtractWorkloadResult(XmlNode node, string name)
        {
            string innerXml = ExtractInnerXml(node, "//workload[name=\"" + name + "\"]/results/result/primary_result");

            if (innerXml == "")
            {
                return "-";
            }

            // Number format needs to be invariant (typically in most languages decimal separator
            // is comma, but on file it could be comma or dot because 3rd party has created the file ),
            // so a comma is read as the decimal separator.

            return float.Parse(innerXml.Replace(',', '.'), NumberFormatInfo.InvariantInfo).ToString("f2");
        }

        /// <summary>
        /// Must run after Result holds XML; each call builds a fresh OfflineXml and replaces every
        /// derived property.
        /// </summary>
        private void ExtractOffLineInfo()
        {
            OfflineXml = new XmlDocument();
            OfflineXml.LoadXml(Result);
            Results = ResultXmlUtil.ExtractTestResults(OfflineXml);

            OffLineGpuInfo = ExtractInnerXml(OfflineXml, "//info[name=\"system_gpu\"]/value");
            OffLineCpuInfo = ExtractInnerXml(OfflineXml, "//info[name=\"system_cpu\"]/value");
            string timeString = ExtractInnerXml(OfflineXml, "//info[name=\"benchmark_finish_time\"]/value");
            // A missing finish time gives "".
            if (timeString.Length > 0)
            {
                // RoundtripKind keeps a UTC marker or offset from the text, so ToLocalTime
                // converts correctly; the local time is then formatted in the current culture.
                DateTime time = DateTime.Parse(timeString, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.RoundtripKind);
                OffLineTime = time.ToLocalTime().ToString();
            }
            else
            {
                OffLineTime = "";
            }
            // Runs last, so a missing or malformed result_id makes Guid.Parse throw after the
            // other properties have already been updated.
            ResultGuid = System.Guid.Parse(ExtractInnerXml(OfflineXml, "//info[name=\"result_id\"]/value"));
        }

    }
}
