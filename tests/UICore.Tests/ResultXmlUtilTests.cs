/*
 * Hand-builds small benchmark result documents and checks how ResultXmlUtil.ExtractTestResults
 * reads them into Results, TestResults and Score objects, above all how a canceled workload
 * spreads to the parts after it and to the whole test. Set wraps one workload, named like its set
 * and carrying the fl11_performance preset setting, around a results fragment; FireStrike selects
 * four workloads, fills the first with Ok and the rest from its arguments, and appends two test
 * scores. Further tests check Score validity for custom presets and the Id lookups from score
 * names to tests and score types.
 */
using System.Xml;
using UICore.Code;
using Xunit;

namespace UICore.Tests
{
    public class ResultXmlUtilTests
    {
        /// <summary>
        /// The name is used for both the set and its single workload; the results fragment,
        /// possibly empty, is placed inside the workload after its settings.
        /// </summary>
        private static string Set(string name, string results)
        {
            return "<set><name>" + name + "</name><workloads><workload><name>" + name + "</name><settings>" +
                "<setting><name>preset</name><value>fl11_performance</value></setting></settings>" + results +
                "</workload></workloads></set>";
        }

        /// <summary>
        /// One result with primary value 50.5 and status OK.
        /// </summary>
        private const string Ok = "<results><result><primary_result>50.5</primary_result><status>OK</status></result></results>";
        /// <summary>
        /// One result with no primary value and a status of Canceled carrying a code attribute.
        /// </summary>
        private const string Canceled = "<results><result><status code='1000'>Canceled</status></result></results>";

        /// <summary>
        /// GT1 is always Ok; a null combined argument leaves the combined set out entirely while it
        /// stays selected, and an empty string keeps the set but gives it no results. The graphics
        /// score is 11500 and the overall score has an empty value.
        /// </summary>
        private static XmlDocument FireStrike(string gt2, string physics, string combined)
        {
            var doc = new XmlDocument();
            doc.LoadXml("<benchmark><application_info>" +
                "<test_versions><test_version test='FireStrikeP' version='1.1'/></test_versions><selected_workloads>" +
                "<selected_workload name='FireStrikeGt1P'/><selected_workload name='FireStrikeGt2P'/>" +
                "<selected_workload name='FireStrikePhysicsP'/><selected_workload name='FireStrikeCombinedP'/>" +
                "</selected_workloads></application_info><sets>" +
                Set("FireStrikeGt1P", Ok) + Set("FireStrikeGt2P", gt2) + Set("FireStrikePhysicsP", physics) +
                (combined == null ? "" : Set("FireStrikeCombinedP", combined)) +
                "</sets><results><result><name>FireStrikeGraphicsScoreP</name><value>11500</value><status>OK</status></result>" +
                "<result><name>FireStrikeOverallScoreP</name><value></value><status>OK</status></result></results></benchmark>");
            return doc;
        }

        [Fact]
        public void ACancelMarksEveryLaterSelectedWorkloadWithoutStatus()
        {
            // GT2 is canceled, physics has a set without results and the combined set is missing.
            Results results = ResultXmlUtil.ExtractTestResults(FireStrike(Canceled, "", null));
            TestResults fireStrike = results.TestResults[Id.FireStrikeP];

            Assert.Equal("1.1", fireStrike.TestVersion);
            // The workload before the cancel keeps its own value, 50.5.
            Assert.False(fireStrike.TestPartScores[Id.L11GT1P].IsCanceled);
            Assert.Equal(50.5f, fireStrike.TestPartScores[Id.L11GT1P].Value);
            Assert.True(fireStrike.TestPartScores[Id.L11GT2P].IsCanceled);
            // Physics and combined are marked canceled as well, even though one has no status and
            // the other has no set at all.
            Assert.True(fireStrike.TestPartScores[Id.L11PTP].IsCanceled);
            Assert.True(fireStrike.TestPartScores[Id.L11CTP].IsCanceled);
            Assert.True(fireStrike.IsCanceled);
            // A canceled test also counts as an error but still reports HasScores, since the
            // graphics score is present.
            Assert.True(fireStrike.IsError);
            Assert.False(fireStrike.IsCustom);
            Assert.True(fireStrike.HasScores);
            Assert.False(fireStrike.IsDefaultOnlineValidationOk);
            Assert.False(results.IsDefaultOnlineValidationOk);
            Assert.True(results.IsTestSelected(Id.FireStrikeP));
            Assert.False(results.IsTestSelected(Id.IceStorm));
            // An entry exists for a test that was not selected, but it has no scores.
            Assert.False(results.TestResults[Id.IceStorm].HasScores);
            // The lookup through Results gives null here even though the test's own TestScores
            // hold the graphics score, as checked next.
            Assert.Null(results.getScore(Id.FireStrikeGraphicsScoreP));

            Assert.Equal(11500, fireStrike.TestScores[Id.FireStrikeGraphicsScoreP].Value);
            // An empty value element marks the score as not present, yet its preset is still taken
            // from the workload setting.
            Assert.False(fireStrike.TestScores[Id.FireStrikeOverallScoreP].IsValuePresent);
            Assert.Equal(Id.PresetL11Performance, fireStrike.TestScores[Id.FireStrikeOverallScoreP].Preset);
            // The lookup by type returns the same Score instance stored under its name.
            Assert.Same(fireStrike.TestScores[Id.FireStrikeGraphicsScoreP], fireStrike.GetScoreByType(ScoreType.GRAPHICS_SCORE));
        }

        [Fact]
        public void ACanceledCombinedTestCancelsTheTest()
        {
            // GT2's primary value is written with a comma and must still read as 50.5; only the
            // combined set is canceled.
            TestResults fireStrike = ResultXmlUtil.ExtractTestResults(FireStrike(Ok.Replace("50.5", "50,5"), Ok, Canceled)).TestResults[Id.FireStrikeP];

            Assert.False(fireStrike.TestPartScores[Id.L11PTP].IsCanceled);
            Assert.Equal(50.5f, fireStrike.TestPartScores[Id.L11GT2P].Value);
            // A canceled combined part alone is enough to cancel the whole test.
            Assert.True(fireStrike.IsCanceled);
            Assert.True(fireStrike.IsError);
            Assert.False(fireStrike.IsDefaultOnlineValidationOk);
            // With every part OK the results pass the default online validation.
            Assert.True(ResultXmlUtil.ExtractTestResults(FireStrike(Ok, Ok, Ok)).IsDefaultOnlineValidationOk);
        }

        [Fact]
        public void ACustomPresetIsValidOnlyWhenCustomSettingsAreAllowed()
        {
            // A custom preset at the score's own level is invalid by default but valid when custom
            // settings are allowed.
            var score = new Score { ScoreName = Id.L9GT1, Preset = "fl9_custom", IsSelected = true, Value = 10, Status = "OK" };
            Assert.False(score.IsScoreValid);
            Assert.True(score.isScoreValid(true));
            Assert.True(score.IsCustom);
            // A custom preset of another level stays invalid even when custom settings are
            // allowed.
            Assert.False(new Score { ScoreName = Id.L9GT1, Preset = "fl10_custom", IsSelected = true, Value = 10, Status = "OK" }.isScoreValid(true));
            // An unselected score and a score whose status is not OK are both invalid.
            Assert.False(new Score { ScoreName = Id.L9GT1, Preset = "fl9", IsSelected = false, Value = 10, Status = "OK" }.IsScoreValid);
            Assert.False(new Score { ScoreName = Id.L9GT1, Preset = "fl9", IsSelected = true, Value = 10, Status = "Error" }.IsScoreValid);
        }

        [Fact]
        public void NamesMapToTheirTestsAndScoreTypes()
        {
            Assert.Equal(Id.IceStorm, Id.getTestNameByScoreName(Id.L9GT1));
            Assert.Equal(Id.FireStrikeX, Id.getTestNameByScoreName(Id.FireStrikeOverallScoreX));
            Assert.Equal(Id.CloudGate, Id.getTestNameByScoreName(Id.L10Demo));
            // A test name without its preset letter maps to no test and gives an empty string.
            Assert.Equal("", Id.getTestNameByScoreName(Id.FireStrike));
            Assert.Equal(ScoreType.COMBINED_TEST, Id.getScoreTypeByScoreName(Id.L11CTX));
            Assert.Equal(ScoreType.OVERALL_SCORE, Id.getScoreTypeByScoreName(Id.CloudGateOverallScore));
            Assert.Equal(ScoreType.UNKNOWN, Id.getScoreTypeByScoreName("NoSuchScore"));
            Assert.True(Id.TestHasScoreType(Id.FireStrikeP, ScoreType.COMBINED_TEST));
            Assert.False(Id.TestHasScoreType(Id.IceStorm, ScoreType.COMBINED_TEST));
            Assert.Equal(Id.FireStrike, Id.GetTestNameWithoutPresetLetter(Id.FireStrikeX));
        }
    }
}
