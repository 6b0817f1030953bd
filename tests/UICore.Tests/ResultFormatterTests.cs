/*
 * Checks that ResultFormatter turns result documents into /results/result summaries holding the
 * run's scores, workload values and, when names are given, a file attribute. Each Format call
 * replaces formatter.Xml: after formatting one document there is one summary, and the next call
 * with two documents gives two, not three.
 */
using System.Xml;
using UICore.Code;
using Xunit;

namespace UICore.Tests
{
    [Collection("UICore")]
    public class ResultFormatterTests
    {
        [Fact]
        public void FormatWritesOneSummaryPerResultWithScoresAndFileName()
        {
            XmlDocument first = Runs.ScoredIceStorm();
            // Same definition as the first result but with primary results 10, 10 and 10, giving
            // different scores to tell the two summaries apart.
            XmlDocument second = Runs.Score(Runs.Run(Runs.IceStormDefinition(), 10, 10, 10)).Xml;
            var formatter = new ResultFormatter();

            formatter.Format(first);
            Assert.Single(formatter.Xml.SelectNodes("/results/result"));
            Assert.Equal("11040", formatter.Xml.SelectSingleNode("/results/result/score[@name='IceStormGraphicsScore']").InnerText);
            Assert.Equal("40", formatter.Xml.SelectSingleNode("/results/result/workload[@name='IceStormGt1']").InnerText);
            // Scores of tests that were not run are left out of the summary.
            Assert.Null(formatter.Xml.SelectSingleNode("/results/result/score[@name='CloudGateOverallScore']"));

            formatter.Format(new[] { first, second });
            Assert.Equal(2, formatter.Xml.SelectNodes("/results/result").Count);
            Assert.Null(formatter.Xml.SelectSingleNode("/results/result/@file"));

            // File names pair with documents by position, so the second summary gets b.result and
            // its own physics score of 3150 rather than the first result's 6300.
            formatter.Format(new[] { first, second }, new[] { "a.result", "b.result" });
            XmlNode secondSummary = formatter.Xml.SelectNodes("/results/result")[1];
            Assert.Equal("b.result", secondSummary.Attributes["file"].Value);
            Assert.Equal("3150", secondSummary.SelectSingleNode("score[@name='IceStormPhysicsScore']").InnerText);
            Assert.NotNull(secondSummary.SelectSingleNode("info[@name='result_id']"));
        }
    }
}
