// Stand-in for the maker's hardware scanner. A scanner is a device and is not rebuilt: Init
// records what the operating system tells of this machine, and the graphics stand-in's adapter,
// in a small System_Info document.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Minotec.BenchmarkUtility
{
    public interface ISystemInfo
    {
        void Init();

        void Deinit();

        string GetBinaryVersion();
    }

    public class SystemInfo : ISystemInfo
    {
        /// <summary>
        /// The collected document; null before Init and after Deinit.
        /// </summary>
        internal XElement Document { get; private set; }

        public void Init()
        {
            var adapter = new EvaDotNet.DirectX.DXGI.Factory1().EnumAdapters(0);
            Document = new XElement("System_Info",
                new XElement("Processor",
                    new XElement("Name", ReadProcessorName()),
                    new XElement("Logical_Processors", Environment.ProcessorCount)),
                new XElement("Operating_System", Environment.OSVersion.VersionString),
                new XElement("Display_Adapter",
                    new XElement("Description", adapter != null ? adapter.Description : "")));
        }

        public void Deinit()
        {
            Document = null;
        }

        public string GetBinaryVersion()
        {
            return typeof(SystemInfo).Assembly.GetName().Version.ToString();
        }

        internal string CpuName
        {
            get { return Document == null ? "" : (string)Document.Element("Processor").Element("Name"); }
        }

        internal string GpuName
        {
            get { return Document == null ? "" : (string)Document.Element("Display_Adapter").Element("Description"); }
        }

        private static string ReadProcessorName()
        {
            const string cpuInfo = "/proc/cpuinfo";
            if (File.Exists(cpuInfo))
            {
                string line = File.ReadLines(cpuInfo).FirstOrDefault(l => l.StartsWith("model name"));
                if (line != null)
                {
                    return line.Substring(line.IndexOf(':') + 1).Trim();
                }
            }
            return Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER") ?? "";
        }
    }
}
