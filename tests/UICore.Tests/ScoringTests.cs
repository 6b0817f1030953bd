/*
 * Checks the scores ResultXmlBuilder computes from workload primary results, along with the info
 * and file entries it adds, its string and file output, and when the overall score is left empty.
 * ScoreValue reads a named score's value and Info a named info entry, both from a finished result
 * document. The same primary values recur: a physics value of 20 gives 6300 in both IceStorm and
 * FireStrikeP runs.
 */
using System.IO;
using System.Xml;
using UICore.Code;
using Xunit;

namespace UICore.Tests
{
    [Collection("UICore")]
    public class ScoringTests
    {
        private static string ScoreValue(XmlDocument result, string name)
        {
            // Picks the result whose name child equals the score name and returns its value text.
            return result.SelectSingleNode("/benchmark/results/result[name='" + name + "']/value").InnerText;
        }

        private static string Info(XmlDocument result, string name)
        {
            return XmlUtil.GetNameValueNode((XmlElement)result.SelectSingleNode("/benchmark/application_info"), "info", name);
        }

        [Fact]
        public void ScoresComeFromTheWorkloadsPrimaryResults()
        {
            ResultXmlBuilder builder = Runs.Score(Runs.Run(Runs.IceStormDefinition(), 40, 60, 20));
            XmlDocument result = builder.Xml;

            Assert.Equal("11040", ScoreValue(result, Id.IceStormGraphicsScore));
            Assert.Equal("6300", ScoreValue(result, Id.IceStormPhysicsScore));
            Assert.Equal("9458", ScoreValue(result, Id.IceStormOverallScore));
            // Scores of tests not run are still present; the overall is empty while the graphics
            // score is 0.
            Assert.Equal("", ScoreValue(result, Id.CloudGateOverallScore));
            Assert.Equal("0", ScoreValue(result, Id.CloudGateGraphicsScore));

            Assert.NotNull(Info(result, "system_cpu"));
            Assert.NotNull(Info(result, "benchmark_finish_time"));
            // Five file entries are expected under application_info.
            Assert.Equal(5, result.SelectNodes("/benchmark/application_info/file").Count);

            string text = builder.ResultXmlAsString();
            // The string form starts with the byte order mark U+FEFF.
            Assert.Equal('\uFEFF', text[0]);
            string file = Path.GetTempFileName();
            try
            {
                builder.Save(file);
                var saved = new XmlDocument();
                saved.Load(file);
                // The saved file must load as XML and keep the overall score.
                Assert.Equal("9458", ScoreValue(saved, Id.IceStormOverallScore));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void TestsWithACombinedTestWeighItIn()
        {
            var definitionBuilder = new BenchmarkXmlBuilder();
            definitionBuilder.SetInitialXmlRunFireStrikePerformance(false, "default");
            // Four values go to the four workloads in order: 50, 50, 20 and 10, giving graphics
            // 11500, physics 6300, combined 2150 and overall 7377.
            XmlDocument result = Runs.Score(Runs.Run(definitionBuilder.Build(GraphicsDeviceCaps.Instances[0], "test"), 50, 50, 20, 10)).Xml;

            Assert.Equal("11500", ScoreValue(result, Id.FireStrikeGraphicsScoreP));
            Assert.Equal("6300", ScoreValue(result, Id.FireStrikePhysicsScoreP));
            Assert.Equal("2150", ScoreValue(result, Id.FireStrikeCombinedScoreP));
            Assert.Equal("7377", ScoreValue(result, Id.FireStrikeOverallScoreP));
        }

        [Fact]
        public void AnInvalidPartLeavesTheOverallEmptyButKeepsThePartScores()
        {
            XmlDocument failed = Runs.Run(Runs.IceStormDefinition(), 40, 60, 20);
            // Only the GT2 workload's status is set to Error; the graphics score is still computed
            // while the overall is left empty.
            failed.SelectSingleNode("//set[name='IceStormGt2']//status").InnerText = "Error";
            XmlDocument result = Runs.Score(failed).Xml;
            Assert.Equal("", ScoreValue(result, Id.IceStormOverallScore));
            Assert.Equal("11040", ScoreValue(result, Id.IceStormGraphicsScore));

            var customBuilder = new BenchmarkXmlBuilder();
            // A run under the custom preset gets no overall score by default.
            customBuilder.SetInitialXmlRunIceStorm(false, "custom");
            XmlDocument custom = Runs.Run(customBuilder.Build(GraphicsDeviceCaps.Instances[0], "test"), 40, 60, 20);
            Assert.Equal("", ScoreValue(Runs.Score(custom).Xml, Id.IceStormOverallScore));
            // Allowing custom settings gives the same overall, 9458, as the default preset with
            // the same values.
            var allowed = new ResultXmlBuilder { ValidCustomSettings = true };
            allowed.AddBenchmarkRunResults(custom.DocumentElement.OuterXml);
            allowed.Calculate3DMarkScore();
            Assert.Equal("9458", ScoreValue(allowed.Xml, Id.IceStormOverallScore));

            var partBuilder = new BenchmarkXmlBuilder();
            // A custom selection of just two IceStorm workloads, filled with 40 and 20, leaves the
            // overall empty while the physics score is still computed.
            partBuilder.SetMinimialInitialXml();
            partBuilder.AppendCustomWorkloadSelection(new TestSelection { L9GT1 = true, L9PT = true });
            XmlDocument part = Runs.Run(partBuilder.Build(GraphicsDeviceCaps.Instances[0], "test"), 40, 20);
            result = Runs.Score(part).Xml;
            Assert.Equal("", ScoreValue(result, Id.IceStormOverallScore));
            Assert.Equal("6300", ScoreValue(result, Id.IceStormPhysicsScore));
        }
    }
}
