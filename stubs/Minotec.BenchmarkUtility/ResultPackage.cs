// Stand-in for the maker's result package: a zip archive that holds the result XML, the
// monitoring CSV, the system information and the product and version fields, and the upload of
// the result to the online results service.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace Minotec.BenchmarkUtility
{
    public interface IResultPackage
    {
        string Result { get; set; }
        string MonitoringCsv { get; set; }
        byte[] SystemInfoData { get; }

        string ProductId { set; }
        string ProductVersion { set; }
        string ResultVersion { set; }
        string CustomVersion { set; }
        string SystemInfoVersion { set; }

        ServerChoice Server { set; }
        bool HideResult { set; }
        bool IsPosting { get; }

        void ReadSystemInfo(ISystemInfo systemInfo);
        void SetUrl(ServerChoice server, string url);
        void Save(string file);
        void Load(string file);
        void Clear();
        void Post();
        bool GetPostSuccess();
        string GetPostResponseUrl();
        string GetPostError();
    }

    public class ResultPackage : IResultPackage
    {
        private const string ResultEntry = "result.xml";
        private const string MonitoringEntry = "monitoring.csv";
        private const string SystemInfoEntry = "systeminfo.xml";
        private const string PackageEntry = "package.xml";

        private readonly Dictionary<ServerChoice, string> m_Urls = new Dictionary<ServerChoice, string>();
        private volatile bool m_IsPosting;
        private bool m_PostSuccess;
        private string m_PostResponseUrl = "";
        private string m_PostError = "";

        public ResultPackage()
        {
            Clear();
        }

        public string Result { get; set; }
        public string MonitoringCsv { get; set; }
        public byte[] SystemInfoData { get; private set; }

        public string ProductId { get; set; }
        public string ProductVersion { get; set; }
        public string ResultVersion { get; set; }
        public string CustomVersion { get; set; }
        public string SystemInfoVersion { get; set; }

        public ServerChoice Server { get; set; }
        public bool HideResult { get; set; }

        public bool IsPosting
        {
            get { return m_IsPosting; }
        }

        /// <summary>
        /// Takes the system-info document as UTF-8 bytes; no system info gives no bytes.
        /// </summary>
        public void ReadSystemInfo(ISystemInfo systemInfo)
        {
            var info = systemInfo as SystemInfo;
            SystemInfoData = (info != null && info.Document != null)
                ? Encoding.UTF8.GetBytes(info.Document.ToString())
                : new byte[0];
        }

        public void SetUrl(ServerChoice server, string url)
        {
            m_Urls[server] = url;
        }

        public void Clear()
        {
            Result = "";
            MonitoringCsv = "";
            SystemInfoData = new byte[0];
            ProductId = "";
            ProductVersion = "";
            ResultVersion = "";
            CustomVersion = "";
            SystemInfoVersion = "";
            Server = ServerChoice.Auto;
            HideResult = false;
            m_Urls.Clear();
        }

        public void Save(string file)
        {
            using (var stream = new FileStream(file, FileMode.Create, FileAccess.Write))
            using (var archive = new ZipArchive(stream, ZipArchiveMode.Create))
            {
                WriteEntry(archive, ResultEntry, Encoding.UTF8.GetBytes(Result ?? ""));
                WriteEntry(archive, MonitoringEntry, Encoding.UTF8.GetBytes(MonitoringCsv ?? ""));
                WriteEntry(archive, SystemInfoEntry, SystemInfoData ?? new byte[0]);
                var fields = new XElement("package",
                    new XElement("product_id", ProductId),
                    new XElement("product_version", ProductVersion),
                    new XElement("result_version", ResultVersion),
                    new XElement("custom_version", CustomVersion),
                    new XElement("system_info_version", SystemInfoVersion));
                WriteEntry(archive, PackageEntry, Encoding.UTF8.GetBytes(fields.ToString()));
            }
        }

        /// <summary>
        /// Throws InvalidDataException for a file that is no zip archive or lacks a part.
        /// </summary>
        public void Load(string file)
        {
            using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read))
            using (var archive = new ZipArchive(stream, ZipArchiveMode.Read))
            {
                string result = Encoding.UTF8.GetString(ReadEntry(archive, ResultEntry));
                string monitoring = Encoding.UTF8.GetString(ReadEntry(archive, MonitoringEntry));
                byte[] systemInfo = ReadEntry(archive, SystemInfoEntry);
                XElement fields = XElement.Parse(Encoding.UTF8.GetString(ReadEntry(archive, PackageEntry)));

                Result = result;
                MonitoringCsv = monitoring;
                SystemInfoData = systemInfo;
                ProductId = (string)fields.Element("product_id");
                ProductVersion = (string)fields.Element("product_version");
                ResultVersion = (string)fields.Element("result_version");
                CustomVersion = (string)fields.Element("custom_version");
                SystemInfoVersion = (string)fields.Element("system_info_version");
            }
        }

        /// <summary>
        /// Starts the upload on a background thread and returns at once; IsPosting stays true
        /// until the upload has ended.
        /// </summary>
        public void Post()
        {
            m_PostSuccess = false;
            m_PostResponseUrl = "";
            m_PostError = "";
            m_IsPosting = true;
            var thread = new Thread(Upload);
            thread.IsBackground = true;
            thread.Start();
        }

        public bool GetPostSuccess()
        {
            return m_PostSuccess;
        }

        public string GetPostResponseUrl()
        {
            return m_PostResponseUrl;
        }

        public string GetPostError()
        {
            return m_PostError;
        }

        private void Upload()
        {
            try
            {
                string url;
                ServerChoice server = Server == ServerChoice.Auto ? ServerChoice.Public : Server;
                if (!m_Urls.TryGetValue(server, out url))
                {
                    m_PostError = "No URL set for server " + server;
                    return;
                }
                url += (url.Contains("?") ? "&" : "?") + "hide_result=" + (HideResult ? "1" : "0");

                byte[] body = Encoding.UTF8.GetBytes(Result ?? "");
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.ContentType = "application/xml; charset=utf-8";
                request.ContentLength = body.Length;
                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(body, 0, body.Length);
                }

                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    string text = ReadBody(response);
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        m_PostResponseUrl = text.Trim();
                        m_PostSuccess = true;
                    }
                    else
                    {
                        m_PostError = (int)response.StatusCode + " " + text;
                    }
                }
            }
            catch (WebException e)
            {
                var response = e.Response as HttpWebResponse;
                m_PostError = response != null ? (int)response.StatusCode + " " + ReadBody(response) : e.Message;
            }
            catch (Exception e)
            {
                m_PostError = e.Message;
            }
            finally
            {
                m_IsPosting = false;
            }
        }

        private static string ReadBody(HttpWebResponse response)
        {
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        private static void WriteEntry(ZipArchive archive, string name, byte[] data)
        {
            using (Stream entry = archive.CreateEntry(name).Open())
            {
                entry.Write(data, 0, data.Length);
            }
        }

        private static byte[] ReadEntry(ZipArchive archive, string name)
        {
            ZipArchiveEntry entry = archive.GetEntry(name);
            if (entry == null)
            {
                throw new InvalidDataException("Not a result package: " + name + " is missing");
            }
            using (Stream stream = entry.Open())
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }
    }
}
