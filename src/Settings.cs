/*
 * Holds rendering, run and debug options for a benchmark run; the constructor gives each field a
 * fixed default. forcePreset overwrites a fixed group of rendering and looping fields with the
 * values for one of four presets, picked by the preset's enumeration. Fields outside that group
 * keep whatever value they had, so earlier changes to them survive a forced preset. These include
 * Edition, LaunchType, DirectXFeatureLevel, ScalingMode, frame output, FixedFps, UseRefrast,
 * IsDefaultSettings and the debug fields.
 */
using System;

namespace UICore.Code
{
    public class Settings
    {
        #region Settings
        public string Edition;
        public bool EnableSystemInfoCollect;
        public bool EnableSystemInfoMonitor;
        public int GpuCount;
        public Int64 DxgiAdapterLuid;
        public bool IsDefaultSettings;
        public Int64 SystemInfoMonitorInterval;

        public DxFeatureLevel DirectXFeatureLevel;
        public Gui.Code.LaunchType LaunchType;
        public Resolution Resolution;
        public string ScalingMode;
        public string AntiAliasingMode;
        public int MsaaSampleCount;
        public bool EnableVerticalSync;
        public bool EnableTripleBuffering;
        public bool EnableWireframe;
        public string TextureFilteringMode;
        public int MaxAFAnisotropy;
        public float GlobalTessellationFactor;
        public float MaxTessellationFactor;
        public int MaxShadowMapSize;
        public int SurfaceShadowSampleCount;
        public float VolumetricSampleCount;
        public int AmbientOcclusionDirectionCount;
        public int AmbientOcclusionStepCount;
        public int DofQuality;
        public int BloomQuality;
        public int ParticleIlluminationQuality;
        public bool EnableFrameOutput;
        public string FrameOutputFileName;
        public int FrameOutputSequenceBegin;
        public int FrameOutputSequenceEnd;
        public double FixedFps;
        public bool UseRefrast;
        public bool EnableDemoAudio;
        public bool SingleComponentTestTimelineLoop;
        public bool FullTestLoop;
        public float ColorSaturation;
        public bool EnableWindowMode;
        #endregion

        #region Debug Settings
        /// <summary>
        /// Debug fields are set only by the constructor, where each starts false; no forced preset
        /// touches them.
        /// </summary>
        public bool DebugD3D;
        public bool UseOnlyImmediateContext;
        public bool EnableDebugLog;
        public bool DisableCPUPhysics;
        public bool EnableFPSGraph;
        public bool EnablePreDepth;
        public bool DisablePCF;
        #endregion

        /// <summary>
        /// Window mode starts on here, while every forced preset switches it off.
        /// MaxTessellationFactor is assigned only by the forced presets, so until one runs it holds
        /// the float default 0.
        /// </summary>
        public Settings()
        {
            EnableSystemInfoCollect = true;
            EnableSystemInfoMonitor = true;
            LaunchType = Gui.Code.LaunchType.NotSpecified;
            Edition = "basic";
            DxgiAdapterLuid = 0;
            GpuCount = 1;
            EnableDemoAudio = true;
            IsDefaultSettings = true;
            SystemInfoMonitorInterval = 1000;
            DirectXFeatureLevel = new DxFeatureLevel(11, 0);
            // This default resolution does not come from the Id preset resolution constants that
            // forcePreset uses.
            Resolution = new Resolution(1280, 720);
            ScalingMode = "centered";
            AntiAliasingMode = "msaa";
            MsaaSampleCount = 1;
            EnableVerticalSync = false;
            EnableTripleBuffering = false;
            EnableWireframe = false;
            TextureFilteringMode = "trilinear";
            MaxAFAnisotropy = 2;
            GlobalTessellationFactor = 1.0f;
            MaxShadowMapSize = 1024;
            SurfaceShadowSampleCount = 8;
            VolumetricSampleCount = 1.0f;
            AmbientOcclusionDirectionCount = 4;
            AmbientOcclusionStepCount = 3;
            DofQuality = 0;
            BloomQuality = 0;
            ParticleIlluminationQuality = 0;
            SingleComponentTestTimelineLoop = false;
            FullTestLoop = false;
            ColorSaturation = 1.0f;

            EnableFrameOutput = false;
            FrameOutputSequenceBegin = 0;
            FrameOutputSequenceEnd = 0;
            FixedFps = 30.0;
            UseRefrast = false;
            EnableWindowMode = true;
            ColorSaturation = 1.0f;
            DebugD3D = false;
            UseOnlyImmediateContext = false;
            EnableDebugLog = false;
            DisableCPUPhysics = false;
            EnableFPSGraph = false;
            EnablePreDepth = false;
            DisablePCF = false;
        }

        /// <summary>
        /// Each check calls p.Enumeration() again and returns after the first match. A value
        /// matching none of FL9, FL10, FL11Performance or FL11Extreme leaves every field unchanged.
        /// </summary>
        public void forcePreset(Preset p)
        {
            if (p.Enumeration() == Preset.Enum.FL9)
            {
                forceFL9();
                return;
            }
            if (p.Enumeration() == Preset.Enum.FL10)
            {
                forceFL10();
                return;
            }
            if (p.Enumeration() == Preset.Enum.FL11Performance)
            {
                forceFL11Performance();
                return;
            }
            if (p.Enumeration() == Preset.Enum.FL11Extreme)
            {
                forceFL11Extreme();
                return;
            }
        }

        /// <summary>
        /// Uses one surface shadow sample and no depth of field or bloom. All four presets share
        /// one MSAA sample, msaa mode, one GPU, audio on and colour saturation 1.0. They also all
        /// turn off window mode, vertical sync, triple buffering, wireframe and both loop flags.
        /// </summary>
        private void forceFL9()
        {
            Resolution = new Resolution(Id.FL9_DEFAULT_WIDTH, Id.FL9_DEFAULT_HEIGHT);
            MsaaSampleCount = 1;
            TextureFilteringMode = "trilinear";
            MaxAFAnisotropy = 2;
            MaxShadowMapSize = 1024;
            SingleComponentTestTimelineLoop = false;
            FullTestLoop = false;
            EnableDemoAudio = true;
            EnableWindowMode = false;
            EnableVerticalSync = false;
            EnableTripleBuffering = false;
            EnableWireframe = false;
            GpuCount = 1;
            AntiAliasingMode = "msaa";
            GlobalTessellationFactor = 1.0f;
            MaxTessellationFactor = 16.0f;
            SurfaceShadowSampleCount = 1;
            VolumetricSampleCount = 1.0f;
            AmbientOcclusionDirectionCount = 4;
            AmbientOcclusionStepCount = 3;
            DofQuality = 0;
            BloomQuality = 0;
            ColorSaturation = 1.0f;
            ParticleIlluminationQuality = 0;
        }

        /// <summary>
        /// Identical to forceFL9 except for its resolution constants and SurfaceShadowSampleCount 4
        /// instead of 1.
        /// </summary>
        private void forceFL10()
        {
            Resolution = new Resolution(Id.FL10_DEFAULT_WIDTH, Id.FL10_DEFAULT_HEIGHT);
            MsaaSampleCount = 1;
            TextureFilteringMode = "trilinear";
            MaxAFAnisotropy = 2;
            MaxShadowMapSize = 1024;
            SingleComponentTestTimelineLoop = false;
            FullTestLoop = false;
            EnableDemoAudio = true;
            EnableWindowMode = false;
            EnableVerticalSync = false;
            EnableTripleBuffering = false;
            EnableWireframe = false;
            GpuCount = 1;
            AntiAliasingMode = "msaa";
            GlobalTessellationFactor = 1.0f;
            MaxTessellationFactor = 16.0f;
            SurfaceShadowSampleCount = 4;
            VolumetricSampleCount = 1.0f;
            AmbientOcclusionDirectionCount = 4;
            AmbientOcclusionStepCount = 3;
            DofQuality = 0;
            BloomQuality = 0;
            ColorSaturation = 1.0f;
            ParticleIlluminationQuality = 0;
        }

        /// <summary>
        /// Differs from forceFL10 in resolution, eight surface shadow samples, five ambient
        /// occlusion directions with four steps, DofQuality 2 and BloomQuality 1.
        /// </summary>
        private void forceFL11Performance()
        {
            Resolution = new Resolution(Id.FL11_PERFORMANCE_DEFAULT_WIDTH, Id.FL11_PERFORMANCE_DEFAULT_HEIGHT);
            MsaaSampleCount = 1;
            TextureFilteringMode = "trilinear";
            MaxAFAnisotropy = 2;
            MaxShadowMapSize = 1024;
            SingleComponentTestTimelineLoop = false;
            FullTestLoop = false;
            EnableDemoAudio = true;
            EnableWindowMode = false;
            EnableVerticalSync = false;
            EnableTripleBuffering = false;
            EnableWireframe = false;
            GpuCount = 1;
            AntiAliasingMode = "msaa";
            GlobalTessellationFactor = 1.0f;
            MaxTessellationFactor = 16.0f;
            SurfaceShadowSampleCount = 8;
            VolumetricSampleCount = 1.0f;
            AmbientOcclusionDirectionCount = 5;
            AmbientOcclusionStepCount = 4;
            DofQuality = 2;
            BloomQuality = 1;
            ColorSaturation = 1.0f;
            ParticleIlluminationQuality = 0;
        }

        /// <summary>
        /// The only preset that switches filtering to anisotropic with anisotropy 16, raises
        /// MaxShadowMapSize to 2048 and raises tessellation to 1.5 global and 24 maximum. It is
        /// also the only one with ParticleIlluminationQuality 1 and volumetric samples of 1.5.
        /// </summary>
        private void forceFL11Extreme()
        {
            Resolution = new Resolution(Id.FL11_EXTREME_DEFAULT_WIDTH, Id.FL11_EXTREME_DEFAULT_HEIGHT);
            MsaaSampleCount = 1;
            TextureFilteringMode = "anisotropic";
            MaxAFAnisotropy = 16;
            MaxShadowMapSize = 2048;
            SingleComponentTestTimelineLoop = false;
            FullTestLoop = false;
            EnableDemoAudio = true;
            EnableWindowMode = false;
            EnableVerticalSync = false;
            EnableTripleBuffering = false;
            EnableWireframe = false;
            GpuCount = 1;
            AntiAliasingMode = "msaa";
            GlobalTessellationFactor = 1.5f;
            MaxTessellationFactor = 24.0f;
            SurfaceShadowSampleCount = 16;
            VolumetricSampleCount = 1.5f;
            AmbientOcclusionDirectionCount = 6;
            AmbientOcclusionStepCount = 5;
            DofQuality = 4;
            BloomQuality = 1;
            ColorSaturation = 1.0f;
            ParticleIlluminationQuality = 1;
        }
    }
}
