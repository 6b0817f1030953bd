/*
 * Builds benchmark documents for tests the way a run would leave them: IceStormDefinition makes a
 * definition with BenchmarkXmlBuilder, Run writes a primary result and an OK status into each
 * workload, and Score hands the run to a ResultXmlBuilder that computes the scores. ScoredIceStorm
 * chains all three with primary results 40, 60 and 20, which other tests expect to give graphics
 * 11040, physics 6300 and overall 9458.
 */
using System.Globalization;
using System.Xml;
using UICore.Code;

namespace UICore.Tests
{
    /// <summary>
    /// Makes a definition and writes the workloads' results into it, as the benchmark engine does.
    /// </summary>
    public static class Runs
    {
        /// <summary>
        /// Uses the default preset, default Settings and the first graphics device's caps.
        /// </summary>
        public static XmlDocument IceStormDefinition()
        {
            var builder = new BenchmarkXmlBuilder();
            builder.SetInitialXmlRunIceStorm(false, "default");
            builder.SetDefaultOrCustomSettings(new Settings());
            return builder.Build(GraphicsDeviceCaps.Instances[0], "test");
        }

        /// <summary>
        /// Gives each workload, in the order of the sets, its primary result and status OK.
        /// </summary>
        public static XmlDocument Run(XmlDocument definition, params float[] primaryResults)
        {
            // Workloads are taken in document order, so the i-th primary result goes to the i-th
            // workload.
            XmlNodeList workloads = definition.SelectNodes("/benchmark/sets/set/workloads/workload");
            // The caller must pass at least as many values as there are workloads, or indexing
            // primaryResults throws; extra values are ignored.
            for (int i = 0; i < workloads.Count; i++)
            {
                XmlElement result = definition.CreateElement("result");
                XmlElement primary = definition.CreateElement("primary_result");
                // The invariant culture writes 50.5 rather than 50,5 whatever the machine's
                // locale.
                primary.InnerText = primaryResults[i].ToString(CultureInfo.InvariantCulture);
                XmlElement status = definition.CreateElement("status");
                status.InnerText = "OK";
                result.AppendChild(primary);
                result.AppendChild(status);
                // Each workload gets its own results element holding one result.
                workloads[i].AppendChild(definition.CreateElement("results")).AppendChild(result);
            }
            // The definition itself is changed in place and returned.
            return definition;
        }

        public static ResultXmlBuilder Score(XmlDocument run)
        {
            var builder = new ResultXmlBuilder();
            // The builder receives the run as its root element's XML string.
            builder.AddBenchmarkRunResults(run.DocumentElement.OuterXml);
            builder.Calculate3DMarkScore();
            return builder;
        }

        public static XmlDocument ScoredIceStorm()
        {
            return Score(Run(IceStormDefinition(), 40, 60, 20)).Xml;
        }
    }
}
