/*
 * Assembles a result XML document in steps and computes summary scores into it. The constructor
 * starts an empty document with only an XML declaration. The first AddBenchmarkRunResults call
 * puts its XML in as the document, and later calls merge set elements under the existing sets
 * node. Calculate3DMarkScore first rebuilds the document through an application info builder, then
 * reads part scores back out with ResultXmlUtil, derives graphics, physics, combined and overall
 * scores for four tests and appends them under the /benchmark root. ResultXmlAsString and Save
 * write whatever the document holds when they are called, so they belong after the calculation.
 */
using System;
using System.Linq;
using System.Xml;
using Minotec.BenchmarkUtility;

namespace UICore.Code
{
    /// <summary>
    /// Helper class to build the new 3DMark result XML.
    /// </summary>
    public class ResultXmlBuilder
    {
        XmlDocument m_xml;

        /// <summary>
        /// Forwarded to every isScoreValid call in Calculate3DMarkScore, together with that test's
        /// preset id.
        /// </summary>
        public bool ValidCustomSettings { get; set; }
        public Preset Preset { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ResultXmlBuilder()
        {
            // A new builder starts with the Custom preset.
            Preset = new Preset(UICore.Code.Preset.Enum.Custom);
            m_xml = new XmlDocument();
            // The declaration is the document's only child until the first AddBenchmarkRunResults
            // call.
            m_xml.AppendChild(m_xml.CreateXmlDeclaration("1.0", "utf-8", null));
        }

        /// <summary>
        /// Access to XML.
        /// </summary>
        public XmlDocument Xml
        {
            get
            {
                return m_xml;
            }
        }

        /// <summary>
        /// Adds the benchmark run results to the result XML.
        /// </summary>
        /// <param name="results">benchmarks xml string to add.</param>
        public void AddBenchmarkRunResults(string results)
        {
            // The first call finds no sets node and takes the else branch; later calls find it and
            // merge into it.
            XmlNode node = m_xml.SelectSingleNode("//sets");

            if (node != null)
            {
                // Get node
                XmlDocument doc = new XmlDocument();
                // The incoming XML is parsed in its own document, and each set is then deep-copied
                // in with ImportNode. Only //sets/set elements are copied; any other content of
                // results is dropped.
                XmlDocumentFragment frag = doc.CreateDocumentFragment();
                frag.InnerXml = results;
                doc.AppendChild(frag);
                XmlNodeList list = doc.SelectNodes("//sets/set");

                foreach (XmlNode n in list)
                {
                    XmlNode newNode = m_xml.ImportNode(n, true);
                    node.AppendChild(newNode);
                }
            }
            else
            {
                // The whole fragment becomes top-level content after the declaration, so results
                // must hold a single root element here.
                XmlDocumentFragment frag = m_xml.CreateDocumentFragment();
                frag.InnerXml = results;
                m_xml.AppendChild(frag);
            }
        }

        /// <summary>
        /// Appends a result entry to the given results element.
        /// </summary>
        private void AppendResult(XmlElement results, string name, string value, string status)
        {
            // name, value and status are placed into the markup text as given and parsed by
            // InnerXml; the unit attribute is always empty.
            string resultXml = "";
            resultXml += "<result>\n";
            resultXml += "    <name>" + name + "</name>\n";
            resultXml += "    <value unit=\"\">" + value + "</value>\n";
            resultXml += "    <status>" + status + "</status>\n";
            resultXml += "</result>\n";

            XmlDocumentFragment frag = m_xml.CreateDocumentFragment();
            frag.InnerXml = resultXml;
            results.AppendChild(frag);
        }

        /// <summary>
        /// Creates the result XML.
        /// </summary>
        public void Calculate3DMarkScore()
        {
            // Runs first because it replaces m_xml, and the score lookups below must read the
            // rebuilt document.
            AddApplicationInfo();

            // Every score starts at 0, and an overall score whose parts are not all valid stays 0.
            int OverallSmokeScore = 0;
            int SmokeScoreGraphics = 0;
            int SmokeScorePhysics = 0;
            int OverallTreasureScore = 0;
            int TreasureScoreGraphics = 0;
            int TreasureScorePhysics = 0;
            int OverallFireScore = 0;
            int FireScoreGraphics = 0;
            int FireScorePhysics = 0;
            int FireScoreCombined = 0;
            int OverallFireExtScore = 0;
            int FireExtScoreGraphics = 0;
            int FireExtScorePhysics = 0;
            int FireExtScoreCombined = 0;

            //------------------------------ ICE STORM

            bool isSmokeValid = false;
            bool isTreasureValid = false;
            bool isFirePerformanceValid = false;
            bool isFirePerformanceExtValid = false;

            // Part values are read regardless of validity, so graphics and physics scores are
            // always computed and written.
            Score gt1Smoke = ResultXmlUtil.ExtractTestPartResult(m_xml, Id.L9GT1);
            Score gt2Smoke = ResultXmlUtil.ExtractTestPartResult(m_xml, Id.L9GT2);
            Score ptSmoke = ResultXmlUtil.ExtractTestPartResult(m_xml, Id.L9PT);
            // 460 over the sum of reciprocals is 230 times the harmonic mean of the two graphics
            // values. For example, 40 and 60 give 1/40 + 1/60 = 0.041667, and 460 / 0.041667 =
            // 11040, cut to an int.
            SmokeScoreGraphics = (int)(460f / (1f / gt1Smoke.Value + 1f / gt2Smoke.Value));

            // Physics scales linearly: a value of 20 gives 6300.
            SmokeScorePhysics = (int)(315f * ptSmoke.Value);

            // The overall score is computed only when all three parts pass isScoreValid for this
            // test's preset.
            if (gt1Smoke.isScoreValid(Id.PresetL9, ValidCustomSettings) && gt2Smoke.isScoreValid(Id.PresetL9, ValidCustomSettings) && ptSmoke.isScoreValid(Id.PresetL9, ValidCustomSettings))
            {
                isSmokeValid = true;

                // The two weights sum to 1, so the overall score is a weighted harmonic mean of
                // graphics and physics.
                float wGT = 7f / 9f;
                float wPT = 1f / 4.5f; // = (2/9)/(2*0.5)
                // Uses the truncated ints above. With 11040 and 6300, 0.7778/11040 + 0.2222/6300 ≈
                // 0.00010572, giving about 9458.
                OverallSmokeScore = (int)((wGT + wPT) / (wGT / SmokeScoreGraphics + wPT / SmokeScorePhysics));
            }

            //------------------------------ CLOUD GATE

            Score gt1Treasure = ResultXmlUtil.ExtractTestPartResult(m_xml, Id.L10GT1);
            // Same formulas, weights and validity rule as the block above, with this test's part
            // ids and preset.
            Score gt2Treasure = ResultXmlUtil.ExtractTestPartResult(m_xml, Id.L10GT2);
            Score ptTreasure = ResultXmlUtil.ExtractTestPartResult(m_xml, Id.L10PT);
            TreasureScoreGraphics = (int)(460f / (1f / gt1Treasure.Value + 1f / gt2Treasure.Value));

            TreasureScorePhysics = (int)(315f * ptTreasure.Value);

            if (gt1Treasure.isScoreValid(Id.PresetL10, ValidCustomSettings) && gt2Treasure.isScoreValid(Id.PresetL10, ValidCustomSettings) && ptTreasure.isScoreValid(Id.PresetL10, ValidCustomSettings))
            {
                isTreasureValid = true;

                float wGT = 7f / 9f;
                float wPT = 1f / 4.5f; // = (2/9)/(2*0.5)
                OverallTreasureScore = (int)((wGT + wPT) / (wGT / TreasureScoreGraphics + wPT / TreasureScorePhysics));
            }

            //------------------------------ FIRE STRIKE PERFORMANCE

            Score gt1FirePerformance = ResultXmlUtil.ExtractTestPartResult(m_xml, Id.L11GT1P);
            // This test has four parts: two graphics tests, a physics test and a combined test,
            // and all four must be valid for the overall score.
            Score gt2FirePerformance = ResultXmlUtil.ExtractTestPartResult(m_xml, Id.L11GT2P);
            Score ptFirePerformance = ResultXmlUtil.ExtractTestPartResult(m_xml, Id.L11PTP);
            Score ctFirePerformance = ResultXmlUtil.ExtractTestPartResult(m_xml, Id.L11CTP);
            FireScoreGraphics = (int)(460f / (1f / gt1FirePerformance.Value + 1f / gt2FirePerformance.Value));
            
            FireScorePhysics = (int)(315f * ptFirePerformance.Value);
            
            // The combined value scales by 215, so a value of 20 gives 4300.
            FireScoreCombined = (int)(215f * ctFirePerformance.Value);

            if (gt1FirePerformance.isScoreValid(Id.PresetL11Performance, ValidCustomSettings) && gt2FirePerformance.isScoreValid(Id.PresetL11Performance, ValidCustomSettings)
                && ptFirePerformance.isScoreValid(Id.PresetL11Performance, ValidCustomSettings) && ctFirePerformance.isScoreValid(Id.PresetL11Performance, ValidCustomSettings))
            {
                isFirePerformanceValid = true;

                // The three weights sum to 1. With graphics 10000, physics 8000 and combined 4000,
                // the weighted reciprocals add to 0.000075 + 0.00001875 + 0.000025 = 0.00011875,
                // so the overall score is about 8421.
                float wGT = 0.75f;
                float wPT = 0.15f;
                float wCT = 0.1f;
                OverallFireScore = (int)((wGT + wPT + wCT) / (wGT / FireScoreGraphics + wPT / FireScorePhysics + wCT / FireScoreCombined));
            }

            //------------------------------ FIRE STRIKE EXTREME

            Score gt1FirePerformanceExt = ResultXmlUtil.ExtractTestPartResult(m_xml, Id.L11GT1X);
            // Same as the block above, with this test's part ids and preset.
            Score gt2FirePerformanceExt = ResultXmlUtil.ExtractTestPartResult(m_xml, Id.L11GT2X);
            Score ptFirePerformanceExt = ResultXmlUtil.ExtractTestPartResult(m_xml, Id.L11PTX);
            Score ctFirePerformanceExt = ResultXmlUtil.ExtractTestPartResult(m_xml, Id.L11CTX);
            FireExtScoreGraphics = (int)(460f / (1f / gt1FirePerformanceExt.Value + 1f / gt2FirePerformanceExt.Value));
            
            FireExtScorePhysics = (int)(315f * ptFirePerformanceExt.Value);
            
            FireExtScoreCombined = (int)(215f * ctFirePerformanceExt.Value);

            if (gt1FirePerformanceExt.isScoreValid(Id.PresetL11Extreme, ValidCustomSettings) && gt2FirePerformanceExt.isScoreValid(Id.PresetL11Extreme, ValidCustomSettings)
                && ptFirePerformanceExt.isScoreValid(Id.PresetL11Extreme, ValidCustomSettings) && ctFirePerformanceExt.isScoreValid(Id.PresetL11Extreme, ValidCustomSettings))
            {
                isFirePerformanceExtValid = true;

                float wGT = 0.75f;
                float wPT = 0.15f;
                float wCT = 0.1f;
                OverallFireExtScore = (int)((wGT + wPT + wCT) / (wGT / FireExtScoreGraphics + wPT / FireExtScorePhysics + wCT / FireExtScoreCombined));
            }


            //------------------------

            string newStatus = "OK";

            // Invariant formatting keeps the score text independent of the current culture.
            System.Globalization.NumberFormatInfo nfi = System.Globalization.NumberFormatInfo.InvariantInfo;
          
            // Every score gets an entry with status OK; an invalid overall score is written with
            // an empty value rather than left out.
            XmlElement resultNode = m_xml.CreateElement("results");
            AppendResult(resultNode, Id.IceStormOverallScore, isSmokeValid? OverallSmokeScore.ToString(nfi) : "", newStatus);
            AppendResult(resultNode, Id.IceStormGraphicsScore, SmokeScoreGraphics.ToString(nfi), newStatus);
            AppendResult(resultNode, Id.IceStormPhysicsScore, SmokeScorePhysics.ToString(nfi), newStatus);

            AppendResult(resultNode, Id.CloudGateOverallScore, isTreasureValid? OverallTreasureScore.ToString(nfi) : "", newStatus);
            AppendResult(resultNode, Id.CloudGateGraphicsScore, TreasureScoreGraphics.ToString(nfi), newStatus);
            AppendResult(resultNode, Id.CloudGatePhysicsScore, TreasureScorePhysics.ToString(nfi), newStatus);

            AppendResult(resultNode, Id.FireStrikeOverallScoreP, isFirePerformanceValid? OverallFireScore.ToString(nfi) : "", newStatus);
            AppendResult(resultNode, Id.FireStrikeGraphicsScoreP, FireScoreGraphics.ToString(nfi), newStatus);
            AppendResult(resultNode, Id.FireStrikePhysicsScoreP, FireScorePhysics.ToString(nfi), newStatus);
            AppendResult(resultNode, Id.FireStrikeCombinedScoreP, FireScoreCombined.ToString(nfi), newStatus);

            AppendResult(resultNode, Id.FireStrikeOverallScoreX, isFirePerformanceExtValid? OverallFireExtScore.ToString(nfi) : "", newStatus);
            AppendResult(resultNode, Id.FireStrikeGraphicsScoreX, FireExtScoreGraphics.ToString(nfi), newStatus);
            AppendResult(resultNode, Id.FireStrikePhysicsScoreX, FireExtScorePhysics.ToString(nfi), newStatus);
            AppendResult(resultNode, Id.FireStrikeCombinedScoreX, FireExtScoreCombined.ToString(nfi), newStatus);

            // The rebuilt document must have a benchmark root element; otherwise benchmark is null
            // and AppendChild throws a NullReferenceException.
            XmlNode benchmark = m_xml.SelectSingleNode("/benchmark");
            benchmark.AppendChild(resultNode);
        }

        /// <summary>
        /// Adds information about the environment the test is running in. Adds a file list of
        /// files that are used to run the test
        /// </summary>
        private void AddApplicationInfo()
        {
            // m_xml is serialised to text and parsed into an XElement for the builder, so it must
            // hold exactly one root element by this point.
            IApplicationInfoBuilder appInfoBuilder = BenchmarkUtilityFactory.CreateApplicationInfoBuilder();

            System.IO.StringWriter writer = new System.IO.StringWriter();
            m_xml.WriteTo(new XmlTextWriter(writer));
            appInfoBuilder.SetBenchmarkXml(System.Xml.Linq.XElement.Parse(writer.ToString()));
            appInfoBuilder.AddSystemInfo(SystemInfoHolder.SystemInfo);

            // The finish time is the local clock at the moment of calculation.
            appInfoBuilder.AddTimeInfo(ApplicationInfoName.BenchmarkFinishTime, DateTime.Now);

            // Every listed file is recorded against the same BinaryPath.
            appInfoBuilder.AddFile("3DMark.exe", VersionNumbers.Instance.BinaryPath);
            appInfoBuilder.AddFile("3DMarkCmd.exe", VersionNumbers.Instance.BinaryPath);
            appInfoBuilder.AddFile("EvaDotNet.DirectX.dll", VersionNumbers.Instance.BinaryPath);
            appInfoBuilder.AddFile("EvaDotNet.dll", VersionNumbers.Instance.BinaryPath);
            appInfoBuilder.AddFile("3DMarkICFWorkload.exe", VersionNumbers.Instance.BinaryPath);

            // The builder's output replaces the whole document, so any node taken from m_xml
            // before this call is no longer part of it.
            m_xml.LoadXml(appInfoBuilder.GetBenchmarkXml().ToString());
        }

        /// <summary>
        /// Returns current result xml as a string.
        /// </summary>
        /// <returns>Result xml string.</returns>
        public string ResultXmlAsString()
        {
            System.IO.StringWriter writer = new System.IO.StringWriter();
            m_xml.Save(writer);

            // Add BOM to enable IE interpretation of the xml, it determines encoding from the (first) BOM

            string xml = c_Utf8Bom + writer.ToString();

            return xml;
        }

        /// <summary>
        /// U+FEFF is the byte order mark character; it becomes the UTF-8 BOM bytes only once the
        /// returned string is encoded as UTF-8.
        /// </summary>
        const char c_Utf8Bom = '\uFEFF';



        /// <summary>
        /// Saves current result to file.
        /// </summary>
        /// <param name="filename">File for saving.</param>
        public void Save(string filename)
        {
            // Writes the document in its current state, so it should be called after
            // Calculate3DMarkScore if the scores are to be included.
            m_xml.Save(filename);
        }
    }
}
