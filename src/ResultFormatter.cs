/*
 * Produces a formatted result XML through the BenchmarkUtility result exporter, then shows or
 * saves it. Each Format overload converts its XmlDocument inputs to XElement, exports them at
 * ScoresAndSensors detail and stores the output in Xml. View and Save write that document, so a
 * Format call must come first. ViewSaved opens an existing file in its associated application.
 * CombineSaved loads several chosen files, formats them together and then prompts to save the
 * result.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Minotec.BenchmarkUtility;
using Microsoft.Win32;

namespace UICore.Code
{
    public class ResultFormatter
    {
        public ResultFormatter()
        {
        }

        /// <summary>
        /// Null until one of the Format overloads has run.
        /// </summary>
        public XmlDocument Xml { get; private set; }

        #region Format methods
        public void Format(XmlDocument result)
        {
            XElement input = XmlConversion.ToXElement(result);
            IResultExporter exporter = BenchmarkUtilityFactory.CreateResultExporter();
            XElement formatted = exporter.Export(input, ResultExporterDetailLevel.ScoresAndSensors);
            Xml = XmlConversion.ToXmlDocument(formatted);
        }

        /// <summary>
        /// Exports several results together and passes null for the file map.
        /// </summary>
        public void Format(IEnumerable<XmlDocument> results)
        {
            var outputs = new List<XElement>();
            for (var i = 0; i < results.Count(); i++)
            {
                outputs.Add(XmlConversion.ToXElement(results.ElementAt(i)));
            }
            IResultExporter exporter = BenchmarkUtilityFactory.CreateResultExporter();
            XElement formatted = exporter.Export(outputs, null, ResultExporterDetailLevel.ScoresAndSensors);
            Xml = XmlConversion.ToXmlDocument(formatted);
        }

        /// <summary>
        /// Pairs each result with the filename at the same index, so filenames needs at least as
        /// many entries as results. The map is keyed by the converted XElement objects that are
        /// also passed in outputs.
        /// </summary>
        public void Format(IEnumerable<XmlDocument> results, string[] filenames)
        {
            var outputs = new List<XElement>();
            var fileMap = new Dictionary<XElement, string>();
            for (var i = 0; i < results.Count(); i++)
            {
                var result = XmlConversion.ToXElement(results.ElementAt(i));
                outputs.Add(result);
                fileMap.Add(result, filenames[i]);
            }
            IResultExporter exporter = BenchmarkUtilityFactory.CreateResultExporter();
            XElement formatted = exporter.Export(outputs, fileMap, ResultExporterDetailLevel.ScoresAndSensors);
            Xml = XmlConversion.ToXmlDocument(formatted);
        }
        #endregion

        #region View & Save methods
        public void View()
        {
            // Uses a random name in the temp folder so repeated views write separate files.
            string filename = Path.Combine(Path.GetTempPath(), "3DMark_" + Path.GetRandomFileName() + ".xml");
            Xml.Save(filename);

            ShellView(filename);
        }

        public void Save()
        {
            var dialog = new SaveFileDialog();
            dialog.Title = "Save XML result file";
            dialog.Filter = "XML files (*.xml)|*.xml";
            dialog.FileName = "3DMarkResult.xml";

            // ShowDialog returns a nullable bool, and GetValueOrDefault treats null like cancel,
            // so the file is written only after a confirmed choice.
            var dlgResult = dialog.ShowDialog();
            if (dlgResult.GetValueOrDefault() == true)
            {
                Xml.Save(dialog.FileName);
            }
        }

        public void ViewSaved()
        {
            var fileDialog = new OpenFileDialog();
            fileDialog.Title = "Open XML result file";
            fileDialog.Filter = "XML files (*.xml)|*.xml";

            var dlgResult = fileDialog.ShowDialog();
            if (dlgResult.GetValueOrDefault() == true)
            {
                ShellView(fileDialog.FileName);
            }
        }

        /// <summary>
        /// Loads every selected file in order, formats them together, then shows the save dialog. A
        /// file that fails to load throws before anything is formatted.
        /// </summary>
        public void CombineSaved()
        {
            var fileDialog = new OpenFileDialog();
            fileDialog.Title = "Open XML result file";
            fileDialog.Filter = "XML files (*.xml)|*.xml";
            fileDialog.Multiselect = true;

            var dlgResult = fileDialog.ShowDialog();
            if (dlgResult.GetValueOrDefault() == true)
            {
                var loadedXmlDocuments = new List<XmlDocument>(fileDialog.FileNames.Length);
                foreach (string file in fileDialog.FileNames)
                {
                    var loadedDoc = new XmlDocument();
                    loadedDoc.Load(file);

                    loadedXmlDocuments.Add(loadedDoc);
                }

                Format(loadedXmlDocuments);
                Save();
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Appends a copy of foreign under parent. An element is deep-imported with its attributes
        /// removed. An attribute becomes an element with the same name and its value as inner XML.
        /// Any other node type gives defaultElement holding defaultValue.
        /// </summary>
        private void AppendForeign(XmlElement parent, XmlNode foreign,
                                   string defaultElement, string defaultValue)
        {
            var asElement = foreign as XmlElement;
            var asAttribute = foreign as XmlAttribute;
            XmlElement element;

            if (asElement != null)
            {
                element = parent.OwnerDocument.ImportNode(asElement, true) as XmlElement;
                element.RemoveAllAttributes();
            }
            else if (asAttribute != null)
            {
                element = parent.OwnerDocument.CreateElement(asAttribute.Name);
                element.InnerXml = asAttribute.Value;
            }
            else
            {
                element = parent.OwnerDocument.CreateElement(defaultElement);
                element.InnerXml = defaultValue;
            }

            parent.AppendChild(element);
        }

        private void AppendHeaderColumn(XmlElement row, string header)
        {
            var column = row.OwnerDocument.CreateElement("column");
            column.InnerXml = header;
            row.AppendChild(column);
        }

        /// <summary>
        /// Shell execution opens the file with its associated application. Dispose releases only
        /// the Process object, and the opened application keeps running.
        /// </summary>
        private void ShellView(string filename)
        {
            var process = new Process();
            process.StartInfo.UseShellExecute = true;
            process.StartInfo.FileName = filename;

            process.Start();
            process.Dispose();
        }

        private class ResultFilePair
        {
            public ResultFilePair(XmlElement result, string file)
            {
                Result = result;
                File = file;
            }

            public XmlElement Result;
            public string File;
        }
        #endregion
    }
}
