/*
 * Runs the result pipeline from start to finish without a benchmark engine. It reads three
 * workload results from the command line and builds a benchmark definition. Each result is written
 * into that definition's workload elements. The filled definition is then turned into a scored
 * result, saved to a file and loaded back to print its scores and header fields. The version,
 * system-info, graphics-capability and feature singletons are initialized before any builder runs,
 * and system info is deinitialized at the end.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Xml;
using UICore.Code;

namespace Example
{
    /// <summary>
    /// A caller's run from definition to result file: GT1 GT2 PHYSICS are the three workloads'
    /// primary results, which the benchmark engine would write; FILE is the result file to save.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var results = new float[3];
            for (int i = 0; i < 3; i++)
            {
                // The first three arguments must parse as invariant-culture floats, so "12.5" is
                // accepted and "12,5" is not; fewer than four arguments fails on the first pass.
                if (args.Length < 4 || !float.TryParse(args[i], NumberStyles.Float, CultureInfo.InvariantCulture, out results[i]))
                {
                    Console.Error.WriteLine("usage: Example.exe GT1 GT2 PHYSICS FILE");
                    // This exit happens before any singleton is initialized, so there is nothing
                    // to deinitialize.
                    return 2;
                }
            }

            VersionNumbers.Instance.Initialize(Assembly.GetExecutingAssembly());
            SystemInfoHolder.Instance.Initialize();
            GraphicsDeviceCaps.Initialize();
            FeatureManager.getInstance().CheckStoredKey();

            string test = Id.Tests[0];
            var definitionBuilder = new BenchmarkXmlBuilder();
            definitionBuilder.SetInitialXmlRunIceStorm(false, "default");
            definitionBuilder.SetDefaultOrCustomSettings(new Settings());
            XmlDocument definition = definitionBuilder.Build(GraphicsDeviceCaps.Instances[0], "example");

            // The engine's part: each workload's result, in the order of the sets.
            XmlNodeList workloads = definition.SelectNodes("/benchmark/sets/set/workloads/workload");
            // Workloads are taken in document order: the i-th workload gets results[i], so GT1,
            // GT2 and PHYSICS pair with the definition's workload order.
            for (int i = 0; i < workloads.Count; i++)
            {
                // AppendChild returns the node it appended, so the chain nests result inside
                // results inside the workload.
                XmlElement result = (XmlElement)workloads[i].AppendChild(definition.CreateElement("results"))
                    .AppendChild(definition.CreateElement("result"));
                result.AppendChild(definition.CreateElement("primary_result")).InnerText =
                    results[i].ToString(CultureInfo.InvariantCulture);
                result.AppendChild(definition.CreateElement("status")).InnerText = "OK";
            }

            var resultBuilder = new ResultXmlBuilder();
            // The whole filled definition is passed as XML text.
            resultBuilder.AddBenchmarkRunResults(definition.DocumentElement.OuterXml);
            resultBuilder.Calculate3DMarkScore();

            var saved = new ResultManager();
            saved.BuildResult(resultBuilder.Xml, SystemInfoHolder.SystemInfo, "");
            saved.Save(args[3]);
            // A fresh manager loads the saved file, so everything printed below comes from the
            // file, not from the builder in memory.
            var loaded = new ResultManager();
            loaded.Load(args[3]);

            TestResults testResults = loaded.Results.TestResults[test];
            foreach (Score score in testResults.TestScores.Values)
            {
                Console.WriteLine(score.ScoreName + ": " + score.Value.ToString(CultureInfo.InvariantCulture));
            }
            foreach (Score score in testResults.TestPartScores.Values)
            {
                Console.WriteLine(score.ScoreName + ": " + score.Value.ToString(CultureInfo.InvariantCulture));
            }
            Console.WriteLine("CPU: " + loaded.OffLineCpuInfo);
            Console.WriteLine("GPU: " + loaded.OffLineGpuInfo);
            Console.WriteLine("Time: " + loaded.OffLineTime);
            Console.WriteLine("Result GUID: " + loaded.ResultGuid);

            SystemInfoHolder.Instance.Deinitialize();
            return 0;
        }
    }
}
