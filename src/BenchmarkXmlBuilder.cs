/*
 * Builds the XML definition document for a benchmark run: a benchmark root holding global
 * settings, application info and the list of selected workloads. One of the SetInitialXml methods,
 * LoadInitialXmlFile or SetMinimialInitialXml must run first, because they create the shared xml
 * field that every other member reads and edits. Callers then add settings and workloads. Build
 * writes application info, copies the result id into the settings, clones the document, and adds
 * to the clone a sets element with one set per selected workload, mapping each workload name to
 * its binary, config file, preset and window message id.
 */
using System;
using System.Xml;
using System.IO;
using Minotec.BenchmarkUtility;
using System.Globalization;

namespace UICore.Code
{
    public sealed class BenchmarkXmlBuilder
    {
        /// <summary>
        /// The document under construction. It is null until one of the initial-document methods
        /// runs, and each of them replaces it wholesale, so anything added before such a call is
        /// lost.
        /// </summary>
        XmlDocument xml;

        public bool ValidCustomSettings { get; set; }

        public void SetInitialXml(XmlDocument xml)
        {
            // Cloning is a deep copy, so later edits by this builder do not reach the caller's
            // document, and edits to the caller's document do not reach this one.
            this.xml = xml.Clone() as XmlDocument;
        }

        public void SetInitialXmlRunAllNoDemos(bool cloudGate, bool fireStrikeP, bool fireStrikeX)
        {
            // Starts a new document for the non-demo workloads. The first group of three is always
            // selected and each flag appends its group after it, so the flags fix the order of the
            // selected_workload elements and thus of the sets Build creates.
            xml = new XmlDocument();
            // These names are literal strings, but BuildSetDefinitions compares workload names
            // with Id constants and throws for any name it does not know, so each literal must
            // stay equal to its constant.
            string xmlString = @"<?xml version=""1.0""?>
            <benchmark>
              <settings>
              </settings>
              <application_info>
                  <selected_workloads>
                     <selected_workload name=""IceStormGt1"" preset=""default""/>
                     <selected_workload name=""IceStormGt2"" preset=""default""/>
                     <selected_workload name=""IceStormPhysics"" preset=""default""/>";

            if (cloudGate)
            {
                // Each fragment holds only whole elements, so every combination of flags still
                // concatenates into well-formed XML.
                xmlString += @"<selected_workload name=""CloudGateGt1"" preset=""default""/>
                     <selected_workload name=""CloudGateGt2"" preset=""default""/>
                     <selected_workload name=""CloudGatePhysics"" preset=""default""/>";
            }
            if (fireStrikeP)
            {
                xmlString += @"<selected_workload name=""FireStrikeGt1P"" preset=""default""/>
                     <selected_workload name=""FireStrikeGt2P"" preset=""default""/>
                     <selected_workload name=""FireStrikePhysicsP"" preset=""default""/>
                     <selected_workload name=""FireStrikeCombinedP"" preset=""default""/>";
            }
            if (fireStrikeX)
            {
                xmlString += @"<selected_workload name=""FireStrikeGt1X"" preset=""default""/>
                     <selected_workload name=""FireStrikeGt2X"" preset=""default""/>
                     <selected_workload name=""FireStrikePhysicsX"" preset=""default""/>
                     <selected_workload name=""FireStrikeCombinedX"" preset=""default""/>";
            }

            xmlString += @"</selected_workloads>
               </application_info>
            </benchmark>";
            // LoadXml throws XmlException if the concatenated text is not well-formed.
            xml.LoadXml(xmlString);
        }

        public void SetInitialXmlRunAll(bool cloudGate, bool fireStrikeP, bool fireStrikeX)
        {
            // Same layout as SetInitialXmlRunAllNoDemos, but each group starts with its demo
            // workload, so every demo's set comes before that group's tests. Example: cloudGate
            // true and the other two flags false gives eight selected workloads, four per group,
            // where the no-demo version gives six.
            xml = new XmlDocument();
            string xmlString = @"<?xml version=""1.0""?>
            <benchmark>
              <settings>
              </settings>
              <application_info>
                  <selected_workloads>
                     <selected_workload name=""IceStormDemo"" preset=""default""/>    
                     <selected_workload name=""IceStormGt1"" preset=""default""/>
                     <selected_workload name=""IceStormGt2"" preset=""default""/>
                     <selected_workload name=""IceStormPhysics"" preset=""default""/>";

            if (cloudGate)
            {
                xmlString += @"
                     <selected_workload name=""CloudGateDemo"" preset=""default""/>
                     <selected_workload name=""CloudGateGt1"" preset=""default""/>
                     <selected_workload name=""CloudGateGt2"" preset=""default""/>
                     <selected_workload name=""CloudGatePhysics"" preset=""default""/>";
            }
            if (fireStrikeP)
            {
                xmlString += @"<selected_workload name=""FireStrikeDemoP"" preset=""default""/>
                     <selected_workload name=""FireStrikeGt1P"" preset=""default""/>
                     <selected_workload name=""FireStrikeGt2P"" preset=""default""/>
                     <selected_workload name=""FireStrikePhysicsP"" preset=""default""/>
                     <selected_workload name=""FireStrikeCombinedP"" preset=""default""/>";
            }
            if (fireStrikeX)
            {
                xmlString += @"<selected_workload name=""FireStrikeDemoX"" preset=""default""/>
                     <selected_workload name=""FireStrikeGt1X"" preset=""default""/>
                     <selected_workload name=""FireStrikeGt2X"" preset=""default""/>
                     <selected_workload name=""FireStrikePhysicsX"" preset=""default""/>
                     <selected_workload name=""FireStrikeCombinedX"" preset=""default""/>";
            }

            xmlString += @"</selected_workloads>
               </application_info>
            </benchmark>";
            xml.LoadXml(xmlString);
        }

        /// <summary>
        /// Writes into application_info the entries Build relies on: the application name and UI
        /// version, the adapter chosen by caps.DxgiAdapterIndex, the locale, the UI type, a result
        /// id, the install id and the per-test versions. Numbers are formatted with the invariant
        /// culture so the text does not depend on the user's locale.
        /// </summary>
        private void AddApplicationInfo(GraphicsDeviceCaps caps, String ui)
        {
            // License key
            LicenseKey key = FeatureManager.getInstance().LicenseKey;
            AddInfo(ApplicationInfoName.ApplicationName, "3DMark");
            AddInfo(ApplicationInfoName.ApplicationVersion, VersionNumbers.Instance.UiVersion);
            // An upgrade key entry is written only when a license key exists, so documents built
            // without a key have no such entry.
            if (key != null)
            {
                AddInfo(ApplicationInfoName.UpgradeKey, key.GetSha512Base64Hash());
            }

            // DXGI adapter info
            EvaDotNet.DirectX.DXGI.Factory1 factory = new EvaDotNet.DirectX.DXGI.Factory1();
            // Enumerates the adapter at the index the caps report. That same index is written as
            // dxgi_adapter_index, so the adapter entries below all describe that one adapter.
            EvaDotNet.DirectX.DXGI.Adapter1 adapter = factory.EnumAdapters(caps.DxgiAdapterIndex);

            AddInfo("dxgi_adapter_index", caps.DxgiAdapterIndex.ToString(NumberFormatInfo.InvariantInfo));
            AddInfo("dxgi_adapter_description", adapter.Description);
            AddInfo("dxgi_adapter_vendor_id", adapter.VendorId.ToString(NumberFormatInfo.InvariantInfo));
            AddInfo("dxgi_adapter_device_id", adapter.DeviceId.ToString(NumberFormatInfo.InvariantInfo));
            AddInfo("dxgi_adapter_sub_sys_id", adapter.SubSysId.ToString(NumberFormatInfo.InvariantInfo));
            AddInfo("dxgi_adapter_revision", adapter.Revision.ToString(NumberFormatInfo.InvariantInfo));
            AddInfo("dxgi_adapter_dedicated_video_memory", adapter.DedicatedVideoMemory.ToString(NumberFormatInfo.InvariantInfo));
            AddInfo("dxgi_adapter_dedicated_system_memory", adapter.DedicatedSystemMemory.ToString(NumberFormatInfo.InvariantInfo));
            AddInfo("dxgi_adapter_shared_system_memory", adapter.SharedSystemMemory.ToString(NumberFormatInfo.InvariantInfo));
            AddInfo("dxgi_adapter_luid", adapter.AdapterLuid.ToString(NumberFormatInfo.InvariantInfo));

            // Active Locale
            AddInfo("locale", LocaleHolder.Instance.CurrentLocaleNameInStandardFormat);

            // UI type
            AddInfo("ui", ui);

            // Result id
            AddInfo(ApplicationInfoName.ResultId, Identifier.RandomId);

            // Install id
            AddInfo(ApplicationInfoName.InstallId, FeatureManager.getInstance().InstallId());

            // Test versions
            AddTestVersions();
        }

        /// <summary>
        /// Every info entry goes into application_info, which getGlobalApplicationInfoElement
        /// creates if the document lacks it.
        /// </summary>
        private void AddInfo(string name, string value)
        {
            XmlUtil.SetInfo(getGlobalApplicationInfoElement(), name, value);
        }

        /// <summary>
        /// Replaces any earlier test_versions element, since AddTestVersion finds only the first
        /// one through SelectSingleNode.
        /// </summary>
        private void AddTestVersions()
        {
            XmlNode appInfoNode = getGlobalApplicationInfoElement();

            XmlNode oldTestVersionsElem = appInfoNode.SelectSingleNode("test_versions");
            if (oldTestVersionsElem != null)
            {
                appInfoNode.RemoveChild(oldTestVersionsElem);
            }

            XmlElement testVersionsElem = xml.CreateElement("test_versions");

            // The container is appended before the loop because AddTestVersion finds it by path
            // instead of receiving it as an argument.
            appInfoNode.AppendChild(testVersionsElem);

            // Writes one test_version element per entry of Id.Tests. GetTestVersion throws for a
            // name that has no version, so every name listed there needs an entry in the
            // VersionNumbers table.
            foreach (string test in Id.Tests)
            {
                AddTestVersion(test, VersionNumbers.Instance.GetTestVersion(test));
            }
        }

        private void AddTestVersion(string testName, string version)
        {
            // The absolute path requires the benchmark root, application_info and the
            // test_versions element that AddTestVersions appends. Without them the lookup returns
            // null and AppendChild throws.
            XmlNode appInfoNode = xml.SelectSingleNode("/benchmark/application_info/test_versions");

            XmlElement elem = xml.CreateElement("test_version");
            elem.SetAttribute("test", testName);
            elem.SetAttribute("version", version);

            appInfoNode.AppendChild(elem);
        }

        /// <summary>
        /// Resets the document to the empty skeleton and selects this test's workloads with the
        /// given preset, putting the demo first when runDemo is set. The three methods below follow
        /// the same pattern, and each discards any workloads chosen earlier.
        /// </summary>
        public void SetInitialXmlRunIceStorm(bool runDemo, string preset)
        {
            SetMinimialInitialXml();

            if (runDemo)
                AppendSelectedWorkloadElement(Id.L9Demo, preset);
            AppendSelectedWorkloadElement(Id.L9GT1, preset);
            AppendSelectedWorkloadElement(Id.L9GT2, preset);
            AppendSelectedWorkloadElement(Id.L9PT, preset);
        }

        public void SetInitialXmlRunCloudGate(bool runDemo, string preset)
        {
            SetMinimialInitialXml();

            if (runDemo)
                AppendSelectedWorkloadElement(Id.L10Demo, preset);
            AppendSelectedWorkloadElement(Id.L10GT1, preset);
            AppendSelectedWorkloadElement(Id.L10GT2, preset);
            AppendSelectedWorkloadElement(Id.L10PT, preset);
        }

        /// <summary>
        /// This group and the one below select one more workload than the two groups above.
        /// </summary>
        public void SetInitialXmlRunFireStrikePerformance(bool runDemo, string preset)
        {
            SetMinimialInitialXml();

            if (runDemo)
                AppendSelectedWorkloadElement(Id.L11DemoP, preset);
            AppendSelectedWorkloadElement(Id.L11GT1P, preset);
            AppendSelectedWorkloadElement(Id.L11GT2P, preset);
            AppendSelectedWorkloadElement(Id.L11PTP, preset);
            AppendSelectedWorkloadElement(Id.L11CTP, preset);
        }

        /// <summary>
        /// Uses the X variants of the Ids. BuildSetDefinitions maps them to the same config files
        /// as the P variants, but with the extreme default preset and their own window message ids.
        /// </summary>
        public void SetInitialXmlRunFireStrikeExtreme(bool runDemo, string preset)
        {
            SetMinimialInitialXml();

            if (runDemo)
                AppendSelectedWorkloadElement(Id.L11DemoX, preset);
            AppendSelectedWorkloadElement(Id.L11GT1X, preset);
            AppendSelectedWorkloadElement(Id.L11GT2X, preset);
            AppendSelectedWorkloadElement(Id.L11PTX, preset);
            AppendSelectedWorkloadElement(Id.L11CTX, preset);
        }

        /// <summary>
        /// Replaces the document with one parsed from a file. FileMode.Open throws if the file does
        /// not exist.
        /// </summary>
        public void LoadInitialXmlFile(string path)
        {
            xml = new XmlDocument();
            // With no resolver, the parser does not fetch external resources, such as a DTD, that
            // the file refers to.
            xml.XmlResolver = null;

            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                xml.Load(fs);
            }
        }
        
        /// <summary>
        /// Resets the builder to an empty benchmark skeleton with settings and application_info but
        /// no selected_workloads, which getSelectedWorkloadsElement adds on the first append. The
        /// returned document is the builder's own instance, not a copy, so edits made through it
        /// show up in Build.
        /// </summary>
        public XmlDocument SetMinimialInitialXml()
        {
            xml = new XmlDocument();

            // Write xml header
            xml.AppendChild(xml.CreateXmlDeclaration("1.0", "utf-8", null));

            string xmlString = @"<benchmark>
              <settings>
              </settings>
              <application_info>
               </application_info>
            </benchmark>
        ";
            xml.LoadXml(xmlString);

            return xml;
        }

        public XmlDocument Build(GraphicsDeviceCaps caps, String clientType)
        {
            this.AddApplicationInfo(caps, clientType);
            // Must follow AddApplicationInfo, which generates the result id that is read back here
            // and copied into the global settings.
            SetSetting(Id.ResultId, GetApplicationInfo(Id.ResultId));

            // Application info and the result id have already been written to the builder's
            // document, so a second Build call writes them there again.
            XmlDocument finalXml = xml.Clone() as XmlDocument;
            // Sets are built only in the returned clone; the builder's own document gets no sets
            // element from Build.
            BuildSetDefinitions(finalXml);
            return finalXml;
        }

        /// <summary>
        /// Reads the value of the info entry with the given name from application_info, where
        /// AddInfo stored it.
        /// </summary>
        private string GetApplicationInfo(string name)
        {
            return XmlUtil.GetNameValueNode(
                getGlobalApplicationInfoElement(), "info", name
            );
        }

        /// <summary>
        /// Points the log path at a Logs folder under the user's documents folder and turns the
        /// debug log on with "1". CreateDirectory also creates any missing parent folder.
        /// </summary>
        public void SetEnableLogging()
        {
            string docsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string logPath = System.IO.Path.Combine(docsPath, "3DMark", "Logs");

            if (!System.IO.Directory.Exists(logPath))
                System.IO.Directory.CreateDirectory(logPath);

            SetSetting(SettingName.BaseLogPath, logPath);
            SetSetting(Id.EnableDebugLog, "1");
        }

        /// <summary>
        /// Required settings are written in both cases, and custom ones only when the settings are
        /// not the defaults, so a default run leaves all the custom keys out of the document.
        /// </summary>
        public void SetDefaultOrCustomSettings(Settings uiCoreSettings)
        {
            if (uiCoreSettings.IsDefaultSettings)
            {
                SetRequiredSettings(uiCoreSettings);
            }
            else
            {
                SetRequiredSettings(uiCoreSettings);
                SetCustomSettings(uiCoreSettings);
            }
        }

        private void SetRequiredSettings(Settings settings)
        {
            SetSetting(Id.DxgiAdapterLuid, settings.DxgiAdapterLuid);
            SetSetting(Id.GpuCount, settings.GpuCount);
            SetSetting(SettingName.EnableSystemInfoCollect, settings.EnableSystemInfoCollect);
            SetSetting(SettingName.EnableSystemInfoMonitor, settings.EnableSystemInfoMonitor);
            SetSetting(Id.EnableAudio, settings.EnableDemoAudio);
            SetSetting(Id.ScalingMode, settings.ScalingMode);
            SetSetting(Id.Edition, settings.Edition);
        }

        /// <summary>
        /// Each value goes through the SetSetting overload that matches its property type. The
        /// feature level is turned into its text form first, and the resolution width and height
        /// are passed as ISetting objects without a separate name.
        /// </summary>
        private void SetCustomSettings(Settings settings)
        {
            SetSetting(Id.DirectXFeatureLevel, settings.DirectXFeatureLevel.TextValue());
            SetSetting(settings.Resolution.Width);
            SetSetting(settings.Resolution.Height);
            SetSetting(Id.AntiAliasingMode, settings.AntiAliasingMode);
            SetSetting(Id.MsaaSampleCount, settings.MsaaSampleCount);
            SetSetting(Id.TextureFilteringMode, settings.TextureFilteringMode);
            SetSetting(Id.MaxAFAnisotropy, settings.MaxAFAnisotropy);
            SetSetting(Id.GlobalTessellationFactor, settings.GlobalTessellationFactor);
            SetSetting(Id.MaxTessellationFactor, settings.MaxTessellationFactor);
            SetSetting(Id.MaxShadowMapSize, settings.MaxShadowMapSize);
            SetSetting(Id.SurfaceShadowSampleCount, settings.SurfaceShadowSampleCount);
            SetSetting(Id.VolumetricSampleCount, settings.VolumetricSampleCount);
            SetSetting(Id.ParticleIlluminationQuality, settings.ParticleIlluminationQuality);
            SetSetting(Id.AmbientOcclusionDirectionCount, settings.AmbientOcclusionDirectionCount);
            SetSetting(Id.AmbientOcclusionStepCount, settings.AmbientOcclusionStepCount);
            SetSetting(Id.DepthOfFieldQuality, settings.DofQuality);
            SetSetting(Id.BloomQuality, settings.BloomQuality);
            SetSetting(Id.EnableFrameOutput, settings.EnableFrameOutput);
            SetSetting(Id.FrameOutputFileName, settings.FrameOutputFileName);
            SetSetting(Id.FrameOutputSequenceBegin, settings.FrameOutputSequenceBegin);
            SetSetting(Id.FrameOutputSequenceEnd, settings.FrameOutputSequenceEnd);
            SetSetting(Id.FrameOutputFixedFps, settings.FixedFps);
            SetSetting(Id.UseRefrast, settings.UseRefrast);
            SetSetting(Id.Loop, settings.SingleComponentTestTimelineLoop);
            SetSetting(Id.EnableWindowMode, settings.EnableWindowMode);
            SetSetting(Id.DebugD3D, settings.DebugD3D);
            SetSetting(Id.UseOnlyImmediateContext, settings.UseOnlyImmediateContext);
            SetSetting(Id.EnableDebugLog, settings.EnableDebugLog);
            SetSetting(Id.DisableCPUPhysics, settings.DisableCPUPhysics);
            SetSetting(Id.EnableFPSGraph, settings.EnableFPSGraph);
            SetSetting(Id.EnablePreDepth, settings.EnablePreDepth);
            SetSetting(Id.DisablePCF, settings.DisablePCF);
            SetSetting(Id.EnableVerticalSync, settings.EnableVerticalSync);
            SetSetting(Id.EnableTripleBuffering, settings.EnableTripleBuffering);
            SetSetting(Id.EnableWireframe, settings.EnableWireframe);
            SetSetting(Id.ColorSaturation, settings.ColorSaturation);
        }

        /// <summary>
        /// Finds settings under the benchmark root and appends a new one if it is missing. The root
        /// itself must exist; without it benchmarkElem is null and the call throws.
        /// </summary>
        private XmlElement getGlobalSettingsElement()
        {
            XmlElement benchmarkElem = xml.SelectSingleNode("/benchmark") as XmlElement;
            
            XmlElement settingsElem = benchmarkElem.SelectSingleNode("settings") as XmlElement;
            if (settingsElem == null)
            {
                settingsElem = benchmarkElem.OwnerDocument.CreateElement("settings");
                benchmarkElem.AppendChild(settingsElem);
            }

            return settingsElem;
        }

        /// <summary>
        /// Same find-or-create pattern as getGlobalSettingsElement, applied to application_info.
        /// </summary>
        private XmlElement getGlobalApplicationInfoElement()
        {
            XmlElement benchmarkElem = xml.SelectSingleNode("/benchmark") as XmlElement;

            XmlElement appInfoElem = benchmarkElem.SelectSingleNode("application_info") as XmlElement;
            if (appInfoElem == null)
            {
                appInfoElem = benchmarkElem.OwnerDocument.CreateElement("application_info");
                benchmarkElem.AppendChild(appInfoElem);
            }

            return appInfoElem;
        }

        /// <summary>
        /// Appends one workload with the custom preset for each set flag, in the fixed order below.
        /// Workloads already selected stay, so a repeated call or a preloaded list can select a
        /// workload twice, and BuildSetDefinitions then creates a set for each entry.
        /// </summary>
        public void AppendCustomWorkloadSelection(TestSelection selection)
        {
            if (selection.L9Demo)
                AppendSelectedWorkloadElement(Id.L9Demo);
            if (selection.L9GT1)
                AppendSelectedWorkloadElement(Id.L9GT1);
            if (selection.L9GT2)
                AppendSelectedWorkloadElement(Id.L9GT2);
            if (selection.L9PT)
                AppendSelectedWorkloadElement(Id.L9PT);

            if (selection.L10Demo)
                AppendSelectedWorkloadElement(Id.L10Demo);
            if (selection.L10GT1)
                AppendSelectedWorkloadElement(Id.L10GT1);
            if (selection.L10GT2)
                AppendSelectedWorkloadElement(Id.L10GT2);
            if (selection.L10PT)
                AppendSelectedWorkloadElement(Id.L10PT);

            // The L11 flags map only to the performance (P) Ids; nothing here selects the X
            // variants.
            if (selection.L11Demo)
                AppendSelectedWorkloadElement(Id.L11DemoP);
            if (selection.L11GT1)
                AppendSelectedWorkloadElement(Id.L11GT1P);
            if (selection.L11GT2)
                AppendSelectedWorkloadElement(Id.L11GT2P);
            if (selection.L11PT)
                AppendSelectedWorkloadElement(Id.L11PTP);
            if (selection.L11CT)
                AppendSelectedWorkloadElement(Id.L11CTP);

            if (selection.interactive)
                AppendSelectedWorkloadElement(Id.L11Interactive);
        }

        /// <summary>
        /// Unlike getSelectedWorkloadsElement, this creates nothing. The document must already hold
        /// application_info and selected_workloads, and every selected_workload must carry a name
        /// attribute.
        /// </summary>
        public bool IsTestSetSelected(string id, string profile)
        {
            XmlElement benchmarkElem = xml.SelectSingleNode("/benchmark") as XmlElement;

            XmlElement appInfoElem = benchmarkElem.SelectSingleNode("application_info") as XmlElement;

            XmlElement workloadsElem = appInfoElem.SelectSingleNode("selected_workloads") as XmlElement;
           
            XmlNodeList workloads = workloadsElem.SelectNodes("selected_workload");

            foreach (XmlNode node in workloads)
            {
                string name = node.Attributes["name"].Value;

                // Because && binds tighter than ||, a name matches when it contains id and either
                // the profile is Id.Performance with id other than Id.FireStrike, or the name ends
                // with profile. Example: with Id.Performance, any name containing a non-FireStrike
                // id counts whatever its suffix, while for Id.FireStrike only names ending in the
                // profile count.
                if (name.Contains(id) &&
                    ( id != Id.FireStrike && profile == Id.Performance || name.EndsWith(profile) ))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Creates application_info and selected_workloads on demand, so appends work on the bare
        /// skeleton from SetMinimialInitialXml.
        /// </summary>
        private XmlElement getSelectedWorkloadsElement()
        {
            XmlElement benchmarkElem = xml.SelectSingleNode("/benchmark") as XmlElement;

            XmlElement appInfoElem = benchmarkElem.SelectSingleNode("application_info") as XmlElement;
            if (appInfoElem == null)
            {
                appInfoElem = benchmarkElem.OwnerDocument.CreateElement("application_info");
                benchmarkElem.AppendChild(appInfoElem);
            }

            XmlElement workloadsElem = appInfoElem.SelectSingleNode("selected_workloads") as XmlElement;
            if (workloadsElem == null)
            {
                workloadsElem = benchmarkElem.OwnerDocument.CreateElement("selected_workloads");
                appInfoElem.AppendChild(workloadsElem);
            }

            return workloadsElem;
        }

        /// <summary>
        /// The preset string is resolved later by AppendTest, which maps "default" and "custom" and
        /// passes any other value through unchanged.
        /// </summary>
        private void AppendSelectedWorkloadElement(string workloadId, string preset)
        {
            XmlElement workloadsElem = getSelectedWorkloadsElement();

            XmlElement workloadElem = XmlUtil.AppendChild(workloadsElem, @"selected_workload");
            workloadElem.SetAttribute("name", workloadId);
            workloadElem.SetAttribute("preset", preset);
        }

        private void AppendSelectedWorkloadElement(string workloadId)
        {
            AppendSelectedWorkloadElement(workloadId, @"custom");
        }

        /// <summary>
        /// Works on the document passed in, which shadows the field, so Build can fill its clone
        /// without touching the builder's own document. Throws if the benchmark, application_info
        /// or selected_workloads element is missing, if a workload lacks a preset or name
        /// attribute, or if no branch knows its name.
        /// </summary>
        private void BuildSetDefinitions(XmlDocument xml)
        {
            XmlElement benchmarkElem = xml.SelectSingleNode("/benchmark") as XmlElement;
            if (benchmarkElem == null)
                throw new Exception("benchmark element not found from definition xml");

            XmlElement appInfoElem = benchmarkElem.SelectSingleNode("application_info") as XmlElement;
            if (appInfoElem == null)
                throw new Exception("application_info element inside benchmark element not found from definition xml");

            XmlElement workloadsElem = appInfoElem.SelectSingleNode("selected_workloads") as XmlElement;
            if (workloadsElem == null)
                throw new Exception("workloads element inside application_info element not found from definition xml");

            // Removes every existing sets element anywhere in the document, such as one from a
            // loaded file, so the result holds exactly one sets element built from the current
            // selection.
            XmlNodeList oldSetsList = xml.SelectNodes("//sets");
            foreach (XmlNode n in oldSetsList)
            {
                n.ParentNode.RemoveChild(n);
            }
            
            // Appended after the root's existing children, so the sets element follows settings
            // and application_info.
            XmlElement setsElem = xml.CreateElement("sets");
            benchmarkElem.AppendChild(setsElem);

            XmlNodeList workloads = workloadsElem.SelectNodes("selected_workload");

            // Sets follow the order of the selected workloads. Demos use the demo binary and the
            // rest use the workload binary. P and X variants share config files but differ in
            // default preset, and every name gets its own distinct window message id.
            foreach (XmlNode workloadNode in workloads)
            {
                XmlAttribute presetAttr = workloadNode.Attributes["preset"];
                if (presetAttr == null)
                    throw new Exception("Workload element must have attribute preset with value eg. default, custom, fl9, fl10, fl11_performance, fl11_extreme, fl9_custom, fl10_custom, fl11_performance_custom or fl11_extreme_custom .");
                string preset = presetAttr.Value;

                XmlAttribute nameAttr = workloadNode.Attributes["name"];
                if (nameAttr == null)
                    throw new Exception(@"Workload element must have name attribute");
                string name = nameAttr.Value;

                // Names are compared exactly, including case, against the Id constants.
                if (name == Id.L9Demo)
                    AppendTest(setsElem, name, @"3DMarkICFDemo.exe", @"configs/l9_demo.xml", Id.PresetL9, preset, 12);
                else if (name == Id.L10Demo)
                    AppendTest(setsElem, name, @"3DMarkICFDemo.exe", @"configs/l10_demo.xml", Id.PresetL10, preset, 13);
                else if (name == Id.L11DemoP)
                    AppendTest(setsElem, name, @"3DMarkICFDemo.exe", @"configs/l11_demo.xml", Id.PresetL11Performance, preset, 14);
                else if (name == Id.L11DemoX)
                    AppendTest(setsElem, name, @"3DMarkICFDemo.exe", @"configs/l11_demo.xml", Id.PresetL11Extreme, preset, 15);

                else if (name == Id.L9GT1)
                    AppendTest(setsElem, name, @"3DMarkICFWorkload.exe", @"configs/l9_gt1.xml", Id.PresetL9, preset, 0);
                else if (name == Id.L9GT2)
                    AppendTest(setsElem, name, @"3DMarkICFWorkload.exe", @"configs/l9_gt2.xml", Id.PresetL9, preset, 1);
                else if (name == Id.L9PT)
                    AppendTest(setsElem, name, @"3DMarkICFWorkload.exe", @"configs/l9_pt.xml", Id.PresetL9, preset, 2);

                else if (name == Id.L10GT1)
                    AppendTest(setsElem, name, @"3DMarkICFWorkload.exe", @"configs/l10_gt1.xml", Id.PresetL10, preset, 3);
                else if (name == Id.L10GT2)
                    AppendTest(setsElem, name, @"3DMarkICFWorkload.exe", @"configs/l10_gt2.xml", Id.PresetL10, preset, 4);
                else if (name == Id.L10PT)
                    AppendTest(setsElem, name, @"3DMarkICFWorkload.exe", @"configs/l10_pt.xml", Id.PresetL10, preset, 5);

                else if (name == Id.L11GT1P)
                    AppendTest(setsElem, name, @"3DMarkICFWorkload.exe", @"configs/l11_gt1.xml", Id.PresetL11Performance, preset, 7);
                else if (name == Id.L11GT2P)
                    AppendTest(setsElem, name, @"3DMarkICFWorkload.exe", @"configs/l11_gt2.xml", Id.PresetL11Performance, preset, 8);
                else if (name == Id.L11PTP)
                    AppendTest(setsElem, name, @"3DMarkICFWorkload.exe", @"configs/l11_pt.xml", Id.PresetL11Performance, preset, 9);
                else if (name == Id.L11CTP)
                    AppendTest(setsElem, name, @"3DMarkICFWorkload.exe", @"configs/l11_ct.xml", Id.PresetL11Performance, preset, 10);

                else if (name == Id.L11GT1X)
                    AppendTest(setsElem, name, @"3DMarkICFWorkload.exe", @"configs/l11_gt1.xml", Id.PresetL11Extreme, preset, 16);
                else if (name == Id.L11GT2X)
                    AppendTest(setsElem, name, @"3DMarkICFWorkload.exe", @"configs/l11_gt2.xml", Id.PresetL11Extreme, preset, 17);
                else if (name == Id.L11PTX)
                    AppendTest(setsElem, name, @"3DMarkICFWorkload.exe", @"configs/l11_pt.xml", Id.PresetL11Extreme, preset, 18);
                else if (name == Id.L11CTX)
                    AppendTest(setsElem, name, @"3DMarkICFWorkload.exe", @"configs/l11_ct.xml", Id.PresetL11Extreme, preset, 19);

                else if (name == Id.L11Interactive)
                    AppendTest(setsElem, name, @"3DMarkICFWorkload.exe", @"configs/interactive.xml", Id.PresetL11Performance, preset, 11);

                else
                    throw new Exception("Unknown value for attribute name of workload element in definition xml: " + name);
            }
        }

        /// <summary>
        /// Resolves the preset: "default" gives the test's default preset, "custom" appends _custom
        /// to it, and any other value passes through. Example: for a workload whose default is
        /// Id.PresetL10, "custom" gives Id.PresetL10 + "_custom", while "fl9" stays "fl9". It then
        /// builds set, with its name and a workloads element holding one workload, which has its
        /// own name and settings.
        /// </summary>
        private void AppendTest(XmlElement sets, string name, string binary, string config, string defaultPreset, string requestedPreset, int windowMessageId)
        {
            string preset;
            if (requestedPreset == "default")
                preset = defaultPreset;
            else if (requestedPreset == "custom")
                preset = defaultPreset + "_custom";
            else
                preset = requestedPreset;

            XmlDocument doc = sets.OwnerDocument;

            XmlElement set = doc.CreateElement("set");
            sets.AppendChild(set);

            XmlElement setNameElem = doc.CreateElement("name");
            set.AppendChild(setNameElem);
            setNameElem.InnerXml = name;

            XmlElement workloads = doc.CreateElement("workloads");
            set.AppendChild(workloads);

            XmlElement workload = doc.CreateElement("workload");
            workloads.AppendChild(workload);

            XmlElement workloadNameElem = doc.CreateElement("name");
            workload.AppendChild(workloadNameElem);
            workloadNameElem.InnerXml = name;

            XmlElement settings = doc.CreateElement("settings");
            workload.AppendChild(settings);

            // The preset and the set and workload names are written under the fixed keys and again
            // under the Id keys, with the same values in both.
            XmlUtil.SetSetting(settings, "preset", preset);
            XmlUtil.SetSetting(settings, "binary", binary);
            XmlUtil.SetSetting(settings, "config_path", config);
            XmlUtil.SetSetting(settings, Id.Preset, preset);
            XmlUtil.SetSetting(settings, Id.SetName, name);
            XmlUtil.SetSetting(settings, Id.WorkloadName, name);
            // The window message id is stored as an invariant-culture string.
            XmlUtil.SetSetting(settings, Id.WindowMessageId, windowMessageId.ToString(NumberFormatInfo.InvariantInfo));
        }

        /// <summary>
        /// All these overloads write into the global settings element and create it if needed.
        /// XmlUtil decides how each value type is formatted, except in the long overload, which
        /// converts to an invariant-culture string first.
        /// </summary>
        public void SetSetting(string name, float value)
        {
            var settingsElem = getGlobalSettingsElement();
            XmlUtil.SetSetting(settingsElem, name, value);
        }

        public void SetSetting(string name, double value)
        {
            var settingsElem = getGlobalSettingsElement();
            XmlUtil.SetSetting(settingsElem, name, value);
        }
        
        public void SetSetting(string name, int value)
        {
            var settingsElem = getGlobalSettingsElement();
            XmlUtil.SetSetting(settingsElem, name, value);
        }

        public void SetSetting(ISetting setting)
        {
            var settingsElem = getGlobalSettingsElement();
            XmlUtil.SetSetting(settingsElem, setting);
        }

        public void SetSetting(string name, bool booleanSetting)
        {
            var settingsElem = getGlobalSettingsElement();
            XmlUtil.SetSetting(settingsElem, name, booleanSetting);
        }        

        public void SetSetting(string name, string stringSetting)
        {
            var settingsElem = getGlobalSettingsElement();
            XmlUtil.SetSetting(settingsElem, name, stringSetting);
        }

        public void SetSetting(string name, long longSetting)
        {
            var settingsElem = getGlobalSettingsElement();
            XmlUtil.SetSetting(settingsElem, name, longSetting.ToString(NumberFormatInfo.InvariantInfo));
        }

        public bool IsFrameOutputEnabled
        {
            get
            {
                bool enabled = false;
                // The flag is written through XmlUtil.SetSetting under Id.EnableFrameOutput, which
                // stores booleans as "1" and "0". A missing setting gives false.
                XmlElement frameOutputElem = xml.SelectSingleNode(@"//setting[name=""" + Id.EnableFrameOutput + @"""]/value") as XmlElement;
                // Only the exact text "1" counts as enabled; any other content, including "1" with
                // surrounding whitespace, gives false.
                if (frameOutputElem != null)
                    enabled = frameOutputElem.InnerXml == "1";

                return enabled;
            }
        }

    }
}
