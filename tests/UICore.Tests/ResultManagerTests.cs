/*
 * Checks that ResultManager keeps a built result's GUID, CPU, GPU, time, system info and scores
 * across Save and Load through a temporary file, that Reparse keeps the GUID and Clear empties the
 * result, and that loading plain XML that is no result package throws and leaves no result.
 */
using System;
using System.IO;
using UICore.Code;
using Xunit;

namespace UICore.Tests
{
    [Collection("UICore")]
    public class ResultManagerTests
    {
        [Fact]
        public void SavedResultLoadsWithTheSameScoresGuidCpuAndTime()
        {
            var manager = new ResultManager();
            manager.BuildResult(Runs.ScoredIceStorm(), SystemInfoHolder.SystemInfo, "");
            // GetTempFileName creates the file, so the finally block deletes it even when an
            // assertion fails.
            string file = Path.GetTempFileName();
            try
            {
                manager.Save(file);
                var loaded = new ResultManager();
                loaded.Load(file);

                Assert.True(loaded.HasResult);
                Assert.Equal(manager.ResultGuid, loaded.ResultGuid);
                // Guards the next assertion, which would pass trivially if both sides were empty.
                Assert.NotEqual("", loaded.OffLineCpuInfo);
                Assert.Equal(manager.OffLineCpuInfo, loaded.OffLineCpuInfo);
                Assert.Equal(manager.OffLineGpuInfo, loaded.OffLineGpuInfo);
                Assert.Equal(manager.OffLineTime, loaded.OffLineTime);
                Assert.Equal(manager.SystemInfo, loaded.SystemInfo);
                TestResults iceStorm = loaded.Results.TestResults[Id.IceStorm];
                Assert.Equal(11040, iceStorm.TestScores[Id.IceStormGraphicsScore].Value);
                Assert.Equal(6300, iceStorm.TestScores[Id.IceStormPhysicsScore].Value);
                // The overall score is compared with the saved manager's own value, not a literal.
                Assert.Equal(manager.Results.TestResults[Id.IceStorm].TestScores[Id.IceStormOverallScore].Value,
                    iceStorm.TestScores[Id.IceStormOverallScore].Value);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ClearDropsTheResultAndReparseRereadsIt()
        {
            var manager = new ResultManager();
            manager.BuildResult(Runs.ScoredIceStorm(), SystemInfoHolder.SystemInfo, "");
            Guid guid = manager.ResultGuid;
            // Parsing the same result again must not mint a new GUID.
            manager.Reparse();
            Assert.Equal(guid, manager.ResultGuid);

            manager.Clear();
            Assert.False(manager.HasResult);
            // After Clear the result is an empty string, not null.
            Assert.Equal("", manager.Result);
        }

        [Fact]
        public void LoadingAFileThatIsNoResultPackageThrows()
        {
            string file = Path.GetTempFileName();
            try
            {
                // Well-formed XML that is not a result package; Load must throw and leave
                // HasResult false.
                File.WriteAllText(file, "<benchmark/>");
                var manager = new ResultManager();
                Assert.ThrowsAny<Exception>(() => manager.Load(file));
                Assert.False(manager.HasResult);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
