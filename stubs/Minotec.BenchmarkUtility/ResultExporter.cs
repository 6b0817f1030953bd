// Stand-in for the maker's result exporter: it writes a summary document of one or more result
// documents, with their infos, scores and workload results.
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Minotec.BenchmarkUtility
{
    public enum ResultExporterDetailLevel
    {
        ScoresAndSensors
    }

    public interface IResultExporter
    {
        XElement Export(XElement result, ResultExporterDetailLevel detailLevel);

        XElement Export(IEnumerable<XElement> results, Dictionary<XElement, string> fileNames, ResultExporterDetailLevel detailLevel);
    }

    public class ResultExporter : IResultExporter
    {
        public XElement Export(XElement result, ResultExporterDetailLevel detailLevel)
        {
            return Export(new[] { result }, null, detailLevel);
        }

        /// <summary>
        /// One result element per input, with a file attribute where fileNames gives one.
        /// </summary>
        public XElement Export(IEnumerable<XElement> results, Dictionary<XElement, string> fileNames, ResultExporterDetailLevel detailLevel)
        {
            var summary = new XElement("results");
            foreach (XElement result in results)
            {
                var entry = new XElement("result");
                string fileName;
                if (fileNames != null && fileNames.TryGetValue(result, out fileName))
                {
                    entry.SetAttributeValue("file", fileName);
                }

                foreach (XElement info in result.Elements("application_info").Elements("info"))
                {
                    entry.Add(Named("info", (string)info.Element("name"), (string)info.Element("value")));
                }
                foreach (XElement score in result.Elements("results").Elements("result"))
                {
                    string value = (string)score.Element("value");
                    if (!string.IsNullOrEmpty(value))
                    {
                        entry.Add(Named("score", (string)score.Element("name"), value));
                    }
                }
                foreach (XElement workload in result.Descendants("workload"))
                {
                    XElement primary = workload.Elements("results").Elements("result").Elements("primary_result").FirstOrDefault();
                    if (primary != null)
                    {
                        entry.Add(Named("workload", (string)workload.Element("name"), primary.Value));
                    }
                }
                summary.Add(entry);
            }
            return summary;
        }

        private static XElement Named(string element, string name, string value)
        {
            return new XElement(element, new XAttribute("name", name ?? ""), value);
        }
    }

    public static class XmlConversion
    {
        public static XElement ToXElement(XmlDocument document)
        {
            using (var reader = new XmlNodeReader(document))
            {
                return XDocument.Load(reader).Root;
            }
        }

        public static XmlDocument ToXmlDocument(XElement element)
        {
            var document = new XmlDocument();
            using (XmlReader reader = element.CreateReader())
            {
                document.Load(reader);
            }
            return document;
        }
    }
}
