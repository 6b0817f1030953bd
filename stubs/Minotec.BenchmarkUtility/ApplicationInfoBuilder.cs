// Stand-in for the maker's application-info builder: it adds system information, times and the
// files of the installation to /benchmark/application_info of a benchmark document.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Linq;

namespace Minotec.BenchmarkUtility
{
    public interface IApplicationInfoBuilder
    {
        void SetBenchmarkXml(XElement benchmark);

        XElement GetBenchmarkXml();

        void AddSystemInfo(ISystemInfo systemInfo);

        void AddTimeInfo(string name, DateTime time);

        void AddFile(string fileName, string folder);
    }

    public class ApplicationInfoBuilder : IApplicationInfoBuilder
    {
        private XElement m_Benchmark;

        public void SetBenchmarkXml(XElement benchmark)
        {
            m_Benchmark = benchmark;
        }

        public XElement GetBenchmarkXml()
        {
            return m_Benchmark;
        }

        /// <summary>
        /// Adds system_cpu and system_gpu from the system-info document; no system info adds
        /// nothing.
        /// </summary>
        public void AddSystemInfo(ISystemInfo systemInfo)
        {
            var info = systemInfo as SystemInfo;
            if (info == null || info.Document == null)
            {
                return;
            }
            SetInfo("system_cpu", info.CpuName);
            SetInfo("system_gpu", info.GpuName);
        }

        /// <summary>
        /// The time is written in round-trip form.
        /// </summary>
        public void AddTimeInfo(string name, DateTime time)
        {
            SetInfo(name, time.ToString("o", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Size and SHA-256 are added where the file exists in the folder.
        /// </summary>
        public void AddFile(string fileName, string folder)
        {
            var file = new XElement("file", new XElement("name", fileName));
            string path = folder != null ? Path.Combine(folder, fileName) : null;
            if (path != null && File.Exists(path))
            {
                byte[] data = File.ReadAllBytes(path);
                using (SHA256 sha = SHA256.Create())
                {
                    file.Add(new XElement("size", data.Length),
                        new XElement("sha256", BitConverter.ToString(sha.ComputeHash(data)).Replace("-", "")));
                }
            }
            ApplicationInfo().Add(file);
        }

        private void SetInfo(string name, string value)
        {
            XElement applicationInfo = ApplicationInfo();
            applicationInfo.Elements("info").Where(i => (string)i.Element("name") == name).Remove();
            applicationInfo.Add(new XElement("info", new XElement("name", name), new XElement("value", value)));
        }

        private XElement ApplicationInfo()
        {
            XElement applicationInfo = m_Benchmark.Element("application_info");
            if (applicationInfo == null)
            {
                applicationInfo = new XElement("application_info");
                m_Benchmark.Add(applicationInfo);
            }
            return applicationInfo;
        }
    }
}
