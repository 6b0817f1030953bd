/*
 * Builds benchmark definition documents with BenchmarkXmlBuilder and reads them back by XPath. A
 * selection call (a run preset, a custom selection or a loaded file) fixes which sets appear,
 * SetDefaultOrCustomSettings fills the top-level settings, and Build renders the document for the
 * first graphics adapter and a UI name. Four private helpers read back set names, per-workload
 * settings, application info and top-level settings. Several tests reuse one builder across calls,
 * which shows that a later selection or settings call replaces the earlier one and that a repeated
 * Build starts again from scratch.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using UICore.Code;
using Xunit;

namespace UICore.Tests
{
    /// <summary>
    /// Joins the UICore collection, whose Startup fixture fills GraphicsDeviceCaps.Instances before
    /// any test reads Instances[0].
    /// </summary>
    [Collection("UICore")]
    public class BenchmarkXmlBuilderTests
    {
        /// <summary>
        /// Returns the name text of each set in document order, so comparing against an array also
        /// checks the order of the sets.
        /// </summary>
        private static string[] SetNames(XmlDocument definition)
        {
            return definition.SelectNodes("/benchmark/sets/set/name").Cast<XmlNode>().Select(n => n.InnerText).ToArray();
        }

        /// <summary>
        /// Finds the set whose name child equals workload and returns the named setting of the
        /// first workload inside it; the workload text is placed inside the XPath literal between
        /// single quotes.
        /// </summary>
        private static string WorkloadSetting(XmlDocument definition, string workload, string name)
        {
            var settings = (XmlElement)definition.SelectSingleNode("/benchmark/sets/set[name='" + workload + "']/workloads/workload/settings");
            return XmlUtil.GetNameValueNode(settings, "setting", name);
        }

        private static string Info(XmlDocument definition, string name)
        {
            return XmlUtil.GetNameValueNode((XmlElement)definition.SelectSingleNode("/benchmark/application_info"), "info", name);
        }

        private static string Setting(XmlDocument definition, string name)
        {
            return XmlUtil.GetNameValueNode((XmlElement)definition.SelectSingleNode("/benchmark/settings"), "setting", name);
        }

        [Fact]
        public void BuildGivesOneSetPerWorkloadWithSettingsAndApplicationInfo()
        {
            // Puts a key into the process-wide FeatureManager; the finally block unregisters it so
            // the singleton leaves this test without a key.
            FeatureManager.getInstance().ActivateOffline("3DM-ICF-22222-22222-22222-22222");
            try
            {
                var builder = new BenchmarkXmlBuilder();
                // The extreme run with demos and the default preset is expected to give five sets
                // in this order: demo, GT1, GT2, PT and CT.
                builder.SetInitialXmlRunFireStrikeExtreme(true, "default");
                builder.SetDefaultOrCustomSettings(new Settings());
                XmlDocument definition = builder.Build(GraphicsDeviceCaps.Instances[0], "gui");

                Assert.Equal(new[] { Id.L11DemoX, Id.L11GT1X, Id.L11GT2X, Id.L11PTX, Id.L11CTX }, SetNames(definition));
                Assert.Equal("3DMarkICFWorkload.exe", WorkloadSetting(definition, Id.L11GT2X, "binary"));
                Assert.Equal("configs/l11_gt2.xml", WorkloadSetting(definition, Id.L11GT2X, Id.ConfigPath));
                Assert.Equal(Id.PresetL11Extreme, WorkloadSetting(definition, Id.L11GT2X, Id.Preset));
                Assert.Equal("17", WorkloadSetting(definition, Id.L11GT2X, Id.WindowMessageId));
                Assert.Equal("3DMarkICFDemo.exe", WorkloadSetting(definition, Id.L11DemoX, "binary"));

                // The edition stays basic with this key, yet the upgrade_key checked below is
                // still written from the hash of the activated key.
                Assert.Equal("basic", Setting(definition, Id.Edition));
                Assert.Equal("Software Adapter", Info(definition, "dxgi_adapter_description"));
                Assert.Equal("en_US", Info(definition, "locale"));
                Assert.Equal("gui", Info(definition, "ui"));
                // Settings and application info carry the same result id, and Guid.Parse throws,
                // failing the test, unless that id is a GUID.
                Assert.Equal(Setting(definition, Id.ResultId), Info(definition, Id.ResultId));
                Guid.Parse(Info(definition, Id.ResultId));
                Assert.Equal(FeatureManager.getInstance().InstallId(), Info(definition, "install_id"));
                Assert.Equal(Id.Tests.Count, definition.SelectNodes("//test_versions/test_version").Count);
                Assert.Equal(FeatureManager.getInstance().LicenseKey.GetSha512Base64Hash(), Info(definition, "upgrade_key"));
            }
            finally
            {
                FeatureManager.getInstance().UnregisterLicenseKey();
            }
            // This build runs after the key was unregistered, so it writes no upgrade_key entry
            // and Info returns null.
            var withoutKey = new BenchmarkXmlBuilder();
            withoutKey.SetInitialXmlRunIceStorm(false, "default");
            Assert.Null(Info(withoutKey.Build(GraphicsDeviceCaps.Instances[0], "gui"), "upgrade_key"));
        }

        [Fact]
        public void FrameOutputIsReadAsCustomSettingsWriteIt()
        {
            var builder = new BenchmarkXmlBuilder();
            builder.SetMinimialInitialXml();
            // IsFrameOutputEnabled reads what the custom settings wrote, and a later call on the
            // same builder overwrites it, as the false case shows.
            builder.SetDefaultOrCustomSettings(new Settings { IsDefaultSettings = false, EnableFrameOutput = true });
            Assert.True(builder.IsFrameOutputEnabled);

            builder.SetDefaultOrCustomSettings(new Settings { IsDefaultSettings = false, EnableFrameOutput = false });
            Assert.False(builder.IsFrameOutputEnabled);
        }

        [Fact]
        public void CustomSelectionWithInteractiveBuilds()
        {
            var builder = new BenchmarkXmlBuilder();
            builder.SetMinimialInitialXml();
            // Choosing only L11GT1 and interactive gives the performance GT1 set and the
            // interactive set; both get the custom FL11 performance preset but different window
            // message ids.
            builder.AppendCustomWorkloadSelection(new TestSelection { L11GT1 = true, interactive = true });
            XmlDocument definition = builder.Build(GraphicsDeviceCaps.Instances[0], "gui");

            Assert.Equal(new[] { Id.L11GT1P, Id.L11Interactive }, SetNames(definition));
            Assert.Equal("fl11_performance_custom", WorkloadSetting(definition, Id.L11GT1P, Id.Preset));
            Assert.Equal("fl11_performance_custom", WorkloadSetting(definition, Id.L11Interactive, Id.Preset));
            Assert.Equal("7", WorkloadSetting(definition, Id.L11GT1P, Id.WindowMessageId));
            Assert.Equal("11", WorkloadSetting(definition, Id.L11Interactive, Id.WindowMessageId));
        }

        [Fact]
        public void RunAllSelectsEachGroupWithOrWithoutDemos()
        {
            var builder = new BenchmarkXmlBuilder();
            builder.SetInitialXmlRunAllNoDemos(true, false, true);
            XmlDocument definition = builder.Build(GraphicsDeviceCaps.Instances[0], "gui");
            Assert.Equal(new[] { Id.L9GT1, Id.L9GT2, Id.L9PT, Id.L10GT1, Id.L10GT2, Id.L10PT,
                Id.L11GT1X, Id.L11GT2X, Id.L11PTX, Id.L11CTX }, SetNames(definition));
            Assert.Equal(Id.PresetL10, WorkloadSetting(definition, Id.L10PT, Id.Preset));

            // The second selection replaces the first on the same builder: no L10 set and no
            // extreme L11 set remain, and demos now lead the L9 and L11 groups.
            builder.SetInitialXmlRunAll(false, true, false);
            Assert.Equal(new[] { Id.L9Demo, Id.L9GT1, Id.L9GT2, Id.L9PT, Id.L11DemoP, Id.L11GT1P, Id.L11GT2P, Id.L11PTP, Id.L11CTP },
                SetNames(builder.Build(GraphicsDeviceCaps.Instances[0], "gui")));
        }

        [Fact]
        public void PresetsMapDefaultAndCustomToTheTestsPreset()
        {
            var builder = new BenchmarkXmlBuilder();
            // The preset word custom is mapped to the test's own custom preset name, which is
            // fl10_custom for the L10 sets.
            builder.SetInitialXmlRunCloudGate(true, "custom");
            XmlDocument definition = builder.Build(GraphicsDeviceCaps.Instances[0], "gui");
            Assert.Equal(new[] { Id.L10Demo, Id.L10GT1, Id.L10GT2, Id.L10PT }, SetNames(definition));
            Assert.Equal("fl10_custom", WorkloadSetting(definition, Id.L10Demo, Id.Preset));

            // The preset name fl9 passes through unchanged, even onto the L11 sets.
            builder.SetInitialXmlRunFireStrikePerformance(false, "fl9");
            definition = builder.Build(GraphicsDeviceCaps.Instances[0], "gui");
            Assert.Equal("fl9", WorkloadSetting(definition, Id.L11CTP, Id.Preset));
            Assert.Equal("10", WorkloadSetting(definition, Id.L11CTP, Id.WindowMessageId));
        }

        [Fact]
        public void LoadedDefinitionsWithBadWorkloadsThrowWithTheirMessages()
        {
            string file = Path.GetTempFileName();
            try
            {
                var builder = new BenchmarkXmlBuilder();
                File.WriteAllText(file, "<benchmark><application_info><selected_workloads>" +
                    "<selected_workload name='NoSuchTest' preset='default'/></selected_workloads></application_info></benchmark>");
                // Loading does not throw for an unknown workload name; the error comes from Build,
                // and its message names the offending workload.
                builder.LoadInitialXmlFile(file);
                Exception unknown = Assert.ThrowsAny<Exception>(() => builder.Build(GraphicsDeviceCaps.Instances[0], "gui"));
                Assert.Contains("Unknown value for attribute name", unknown.Message);
                Assert.Contains("NoSuchTest", unknown.Message);

                File.WriteAllText(file, "<benchmark><application_info><selected_workloads>" +
                    "<selected_workload name='IceStormGt1'/></selected_workloads></application_info></benchmark>");
                // Reloading into the same builder replaces the first definition, so Build now
                // fails on the missing preset attribute and not on an unknown name.
                builder.LoadInitialXmlFile(file);
                Exception noPreset = Assert.ThrowsAny<Exception>(() => builder.Build(GraphicsDeviceCaps.Instances[0], "gui"));
                Assert.StartsWith("Workload element must have attribute preset", noPreset.Message);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void TestSetSelectionFollowsTheProfileLetterRule()
        {
            var builder = new BenchmarkXmlBuilder();
            // IsTestSetSelected answers from the selection this call made, without any Build
            // first.
            builder.SetInitialXmlRunAllNoDemos(false, false, true);
            Assert.True(builder.IsTestSetSelected(Id.IceStorm, Id.Performance));
            Assert.False(builder.IsTestSetSelected(Id.CloudGate, Id.Performance));
            Assert.True(builder.IsTestSetSelected(Id.FireStrike, Id.Extreme));
            Assert.False(builder.IsTestSetSelected(Id.FireStrike, Id.Performance));
            Assert.False(builder.IsTestSetSelected(Id.IceStorm, Id.Extreme));
        }

        [Fact]
        public void DefaultSettingsWriteOnlyTheRequiredOnesAndCustomSettingsAll()
        {
            var builder = new BenchmarkXmlBuilder();
            builder.SetInitialXmlRunIceStorm(false, "default");
            builder.SetDefaultOrCustomSettings(new Settings());
            XmlDocument definition = builder.Build(GraphicsDeviceCaps.Instances[0], "gui");
            Assert.Equal(8, definition.SelectNodes("/benchmark/settings/setting").Count);
            Assert.Null(Setting(definition, Id.ScreenWidth));

            // The same builder switches to custom settings; the adapter LUID is above the 32-bit
            // unsigned range, so the assertion below shows that the whole value reaches the
            // setting text.
            var custom = new Settings { IsDefaultSettings = false, DxgiAdapterLuid = 4294967297 };
            // Only IsDefaultSettings, the LUID and the forced preset are set here; the other
            // expected values come from the Settings and Preset objects themselves.
            custom.forcePreset(new Preset(Preset.Enum.FL11Extreme));
            builder.SetDefaultOrCustomSettings(custom);
            // Logging adds the debug log flag and a base log path, which must name a directory
            // that exists when it is checked.
            builder.SetEnableLogging();
            definition = builder.Build(GraphicsDeviceCaps.Instances[0], "gui");
            Assert.Equal("2560", Setting(definition, Id.ScreenWidth));
            Assert.Equal("11_0", Setting(definition, Id.DirectXFeatureLevel));
            Assert.Equal("1.5", Setting(definition, Id.GlobalTessellationFactor));
            Assert.Equal("0", Setting(definition, Id.EnableWindowMode));
            Assert.Equal("4294967297", Setting(definition, Id.DxgiAdapterLuid));
            Assert.Equal("1", Setting(definition, Id.EnableDebugLog));
            Assert.True(Directory.Exists(Setting(definition, "base_log_path")));
        }

        [Fact]
        public void BuildingTwiceGivesNoDuplicateSets()
        {
            var builder = new BenchmarkXmlBuilder();
            builder.SetInitialXmlRunIceStorm(false, "default");
            // The first Build result is discarded, yet the second must still hold a single sets
            // element with the three IceStorm sets, so Build does not append to its earlier
            // output.
            builder.Build(GraphicsDeviceCaps.Instances[0], "gui");
            XmlDocument second = builder.Build(GraphicsDeviceCaps.Instances[0], "gui");
            Assert.Equal(3, second.SelectNodes("/benchmark/sets/set").Count);
            Assert.Single(second.SelectNodes("/benchmark/sets"));
        }
    }
}
