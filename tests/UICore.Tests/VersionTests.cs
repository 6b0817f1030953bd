using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UICore.Code;
using Xunit;

namespace UICore.Tests
{
    [Collection("UICore")]
    public class VersionTests
    {
        [Fact]
        public void UiVersionIsTheFileVersionCutToMajorMinorAndIsSetOnce()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            Assert.Equal("2.1", VersionNumbers.Instance.UiVersion);
            Assert.Equal("UICore tests", VersionNumbers.Instance.CopyRight);
            // The binary path is the directory of the executing test assembly.
            Assert.Equal(Path.GetDirectoryName(assembly.Location), VersionNumbers.Instance.BinaryPath);
            Assert.Equal("1.0", VersionNumbers.Instance.GetTestVersion(Id.FireStrikeX));
            // Test versions are looked up by full test name with its preset letter; a name without
            // it is no key.
            Assert.Throws<KeyNotFoundException>(() => VersionNumbers.Instance.GetTestVersion(Id.FireStrike));
            Assert.Throws<InvalidOperationException>(() => VersionNumbers.Instance.Initialize(assembly));
        }

        [Fact]
        public void SystemInfoVersionIsRecordedOnceAndDeinitializeDropsTheSystemInfo()
        {
            Assert.Equal(SystemInfoHolder.SystemInfo.GetBinaryVersion(), VersionNumbers.Instance.SystemInfoVersion);

            // Deinitialize is called twice to show that the second call does not throw.
            SystemInfoHolder.Instance.Deinitialize();
            Assert.Null(SystemInfoHolder.SystemInfo);
            SystemInfoHolder.Instance.Deinitialize();

            // A second Initialize starts the system info again but may not record its version anew.
            Assert.Throws<InvalidOperationException>(() => SystemInfoHolder.Instance.Initialize());
            // A system info is present again afterwards, so later tests in the collection still
            // find one.
            Assert.NotNull(SystemInfoHolder.SystemInfo);
        }
    }
}
