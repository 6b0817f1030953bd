/*
 * Reads a benchmark result XML document into Score and Results objects. ExtractTestResults walks
 * the test, part and score names held by Id, calls the two extractors for each name and stores the
 * returned Scores keyed by that name. A missing element never causes a failure: the Score simply
 * keeps its constructor defaults. A final pass over the selected workloads then marks some later
 * scores as canceled.
 */
using System;
using System.Xml;
using System.Globalization;

namespace UICore.Code
{
    public class ResultXmlUtil
    {
        public static Score ExtractTestPartResult(XmlDocument doc, string testPartScoreName)
        {
            Score score = new Score();
            score.ScoreName = testPartScoreName;
            IFormatProvider formatter = CultureInfo.InvariantCulture.NumberFormat;

            XmlElement selectedElem = doc.SelectSingleNode(
                "/benchmark/application_info/selected_workloads/" +
                "selected_workload[@name=\"" + testPartScoreName + "\"]")
                as XmlElement;
            score.IsSelected = (selectedElem != null);

            // SelectSingleNode yields only the first workload of the set, so any further workloads
            // are ignored.
            XmlElement workloadElem = doc.SelectSingleNode(
                "/benchmark/sets/set[name=\"" + testPartScoreName + "\"]/" +
                "workloads/workload")
                as XmlElement;

            // With no workload, the Score carries only its name and IsSelected, and keeps Value 0
            // and an empty Status and Preset.
            if (workloadElem == null)
            {
                return score;
            }

            XmlElement valueElem = workloadElem.SelectSingleNode("results/result/primary_result") as XmlElement;
            XmlElement statusElem = workloadElem.SelectSingleNode("results/result/status") as XmlElement;
            XmlElement presetElem = workloadElem.SelectSingleNode(
                "settings/setting[name=\"" + Id.Preset + "\"]/value") as XmlElement;

            if (presetElem != null)
            {
                score.Preset = presetElem.InnerXml;
            }

            if (statusElem != null)
            {
                score.Status = statusElem.InnerXml;
                if (statusElem.HasAttribute("code"))
                {
                    // Parsing with the invariant culture ignores the user's culture settings; a
                    // non-integer code makes int.Parse throw FormatException.
                    score.StatusCode = int.Parse(statusElem.GetAttribute("code"), formatter);
                }
            }

            if (valueElem != null && valueElem.InnerXml.Trim().Length > 0)
            {
                // Commas become dots before parsing, so a value written as 12,5 is read as 12.5;
                // empty or whitespace-only text is skipped, and Value stays 0.
                score.Value = float.Parse(valueElem.InnerXml.Replace(',', '.'), formatter);
            }

            return score;
        }

        /// <summary>
        /// Reads one overall test score by its name element. StatusCode is never read here and
        /// stays 0; ExtractTestResults sets Preset and IsSelected afterwards.
        /// </summary>
        public static Score ExtractTestScore(XmlDocument doc, string testScoreName)
        {
            Score score = new Score();
            score.ScoreName = testScoreName;
            IFormatProvider formatter = CultureInfo.InvariantCulture.NumberFormat;

            XmlElement resultElem = doc.SelectSingleNode("/benchmark/results/result[name=\"" + testScoreName + "\"]")
                as XmlElement;

            if (resultElem == null)
            {
                return score;
            }

            XmlElement valueElem = resultElem.SelectSingleNode("value") as XmlElement;
            XmlElement statusElem = resultElem.SelectSingleNode("status") as XmlElement;

            if (statusElem != null)
            {
                score.Status = statusElem.InnerXml;
            }

            if (valueElem != null && valueElem.InnerXml.Trim().Length > 0)
            {
                // The value is parsed as an integer, so text with a fractional part, such as
                // 1234.5, makes int.Parse throw.
                score.Value = int.Parse(valueElem.InnerXml, formatter);
            }

            return score;
        }


        public static Results ExtractTestResults(XmlDocument doc)
        {
            Results results = new Results();

            foreach (string test in Id.Tests)
            {
                TestResults testResult = new TestResults();

                testResult.TestName = test;

                XmlElement versionElem = doc.SelectSingleNode(
                    "/benchmark/application_info/test_versions/" +
                    "test_version[@test=\"" + test + "\"]") as XmlElement;

                if (versionElem != null)
                {
                    testResult.TestVersion = versionElem.GetAttribute("version");
                }

                foreach (string testPart in Id.TestParts[test])
                {
                    Score s = ExtractTestPartResult(doc, testPart);
                    testResult.TestPartScores[testPart] = s;
                }

                foreach (string testScore in Id.TestScores[test])
                {
                    Score s = ExtractTestScore(doc, testScore);
                    // The preset is derived, not read: it is the test's default preset, with
                    // _custom appended when testResult.IsCustom is true. It is read only after all
                    // part scores of the test are stored.
                    s.Preset = (testResult.IsCustom ? Id.TestDefaultPresets[test] + "_custom" : Id.TestDefaultPresets[test]);
                    s.IsSelected = testResult.IsSelected;

                    testResult.TestScores[testScore] = s;
                }

                results.TestResults[test] = testResult;
            }

            bool cancel = false;

            // Walks the selected workloads in document order. Once a canceled score is met, each
            // later score with no status at all is marked canceled. Names that getScore does not
            // resolve are skipped. Example: A canceled, B OK, C without status gives C code 1000
            // and Canceled, while B stays OK.
            foreach (XmlElement selectedElem in
                doc.SelectNodes("/benchmark/application_info/selected_workloads/selected_workload"))
            {
                Score score = results.getScore(selectedElem.GetAttribute("name"));

                if (score != null)
                {
                    if (score.IsCanceled)
                    {
                        cancel = true;
                    }
                    else if (cancel && !score.IsStatus)
                    {
                        score.SetCanceledStatus();
                    }
                }
            }

            return results;
        }
    }
}
