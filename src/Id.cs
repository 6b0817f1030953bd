/*
 * Holds the string keys used for settings, tests, test parts, demos, scores and presets, plus
 * lookup tables that relate each test to its parts, its scores and its default preset. The static
 * methods answer questions by searching these tables. getTestNameByScoreName scans TestScores and
 * then TestParts. TestHasScoreType walks a test's parts and classifies each one through
 * ScoreNameToScoreType. All state is static and readonly. Static field initializers run in textual
 * order, so each table must stay below the strings it uses; a table moved above them would meet
 * null keys, and Dictionary throws ArgumentNullException on a null key during type initialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;


namespace UICore.Code
{
    //NOTE: The needed default resolutions for the cl_window_mode
    //had to be initialized to value, since there was no way to
    //do it in xml
    public sealed class Id
    {
        /// <summary>
        /// Widths and heights pair up by preset: fl9 and fl10 are 1280x720, fl11 performance is
        /// 1920x1080 and fl11 extreme is 2560x1440. These are const, so the compiler copies the
        /// values into any assembly that reads them, and such an assembly only sees a change after
        /// it is rebuilt.
        /// </summary>
        public const int FL9_DEFAULT_WIDTH = 1280;
        public const int FL10_DEFAULT_WIDTH = 1280;
        public const int FL11_PERFORMANCE_DEFAULT_WIDTH = 1920;
        public const int FL11_EXTREME_DEFAULT_WIDTH = 2560;
        public const int FL9_DEFAULT_HEIGHT = 720;
        public const int FL10_DEFAULT_HEIGHT = 720;
        public const int FL11_PERFORMANCE_DEFAULT_HEIGHT = 1080;
        public const int FL11_EXTREME_DEFAULT_HEIGHT = 1440;

        /// <summary>
        /// Setting keys in lower snake case, unlike the test and score names further down, which
        /// are in Pascal case.
        /// </summary>
        public static readonly string Bin = "binary";
        public static readonly string Edition = "edition";
        public static readonly string Preset = "preset";
        public static readonly string DxgiAdapterLuid = "dxgi_adapter_luid";
        public static readonly string ScreenWidth = "screen_width";
        public static readonly string ScreenHeight = "screen_height";
        public static readonly string ScalingMode = "scaling_mode";
        public static readonly string AntiAliasingMode = "anti_aliasing_mode";
        public static readonly string MsaaSampleCount = "msaa_sample_count";
        public static readonly string TextureFilteringMode = "texture_filtering_mode";
        public static readonly string MaxAFAnisotropy = "max_af_anisotropy";
        public static readonly string GlobalTessellationFactor = "global_tessellation_factor";
        public static readonly string MaxTessellationFactor = "max_tessellation_factor";
        public static readonly string MaxShadowMapSize = "max_shadow_map_size";
        public static readonly string ShadowCascadeCount = "shadow_cascade_count";
        public static readonly string SurfaceShadowSampleCount = "surface_shadow_sample_count";
        public static readonly string VolumetricSampleCount = "volumetric_sample_count";
        public static readonly string ParticleIlluminationQuality = "particle_illumination_quality";
        public static readonly string AmbientOcclusionDirectionCount = "ambient_occlusion_direction_count";
        public static readonly string AmbientOcclusionStepCount = "ambient_occlusion_step_count";
        public static readonly string DepthOfFieldQuality = "depth_of_field_quality";
        public static readonly string BloomQuality = "bloom_quality";

        /// <summary>
        /// Keys for the frame output settings.
        /// </summary>
        public static readonly string EnableFrameOutput = "enable_frame_output";
        public static readonly string FrameOutputFileName = "frame_output_file_name";
        public static readonly string FrameOutputSequenceBegin = "frame_output_sequence_begin";
        public static readonly string FrameOutputSequenceEnd = "frame_output_sequence_end";
        public static readonly string FrameOutputFixedFps = "frame_output_fixed_fps";

        /// <summary>
        /// Rendering and window keys. Like the other keys, they are only compared as strings, so
        /// changing a value breaks any stored data that uses the old spelling.
        /// </summary>
        public static readonly string UseRefrast = "use_refrast";
        public static readonly string EnableWindowMode = "enable_window_mode";

        /// <summary>
        /// Keys for the debug options.
        /// </summary>
        public static readonly string DebugD3D = "debug_d3d";
        public static readonly string UseOnlyImmediateContext = "use_only_immediate_context";

        /// <summary>
        /// Keys for logging, GPU count and physics.
        /// </summary>
        public static readonly string EnableDebugLog = "enable_debug_log";
        public static readonly string GpuCount = "gpu_count";
        public static readonly string DisableCPUPhysics = "disable_cpu_physics";

        /// <summary>
        /// Key for the FPS graph option.
        /// </summary>
        public static readonly string EnableFPSGraph = "enable_fps_graph";

        /// <summary>
        /// Keys for the depth and shadow options.
        /// </summary>
        public static readonly string EnablePreDepth = "enable_predepth";
        public static readonly string DisablePCF = "disable_pcf";

        /// <summary>
        /// Keys for presentation sync and buffering.
        /// </summary>
        public static readonly string EnableVerticalSync = "enable_vertical_sync";
        public static readonly string EnableTripleBuffering = "enable_triple_buffering";

        /// <summary>
        /// Key for the wireframe option.
        /// </summary>
        public static readonly string EnableWireframe = "enable_wireframe";

        /// <summary>
        /// Key for the color saturation option.
        /// </summary>
        public static readonly string ColorSaturation = "color_saturation";

        //Unknown test parts
        public static readonly String Unknown = "Unknown";

        //Tests
        public static readonly String IceStorm = "IceStorm";
        /// <summary>
        /// FireStrike is not a key of any table below. It only appears as the value that
        /// TestNameWithoutPresetLetter gives for FireStrikeP and FireStrikeX.
        /// </summary>
        public static readonly String CloudGate = "CloudGate";
        public static readonly String FireStrike = "FireStrike";
        public static readonly String FireStrikeX = "FireStrikeX";
        public static readonly String FireStrikeP = "FireStrikeP";

		// Preset editions
        public static readonly String Performance = "P";
        /// <summary>
        /// These letters match the final letter of the FireStrike...P and FireStrike...X names
        /// below. No code here joins them to build those names.
        /// </summary>
        public static readonly String Extreme = "X";

        //Test parts
		public static readonly String L9GT1 = "IceStormGt1";
		/// <summary>
		/// The L9 parts belong to IceStorm in TestParts, and their values carry the IceStorm
		/// prefix.
		/// </summary>
		public static readonly String L9GT2 = "IceStormGt2";
		public static readonly String L9PT = "IceStormPhysics";

        /// <summary>
        /// The L10 parts belong to CloudGate in TestParts.
        /// </summary>
        public static readonly String L10GT1 = "CloudGateGt1";
        public static readonly String L10GT2 = "CloudGateGt2";
        public static readonly String L10PT = "CloudGatePhysics";

        /// <summary>
        /// The P variants belong to FireStrikeP, which is the only test here with a combined part
        /// besides FireStrikeX.
        /// </summary>
        public static readonly String L11GT1P = "FireStrikeGt1P";
        public static readonly String L11GT2P = "FireStrikeGt2P";
        public static readonly String L11PTP = "FireStrikePhysicsP";
        public static readonly String L11CTP = "FireStrikeCombinedP";

        /// <summary>
        /// The X variants belong to FireStrikeX and mirror the P list one for one.
        /// </summary>
        public static readonly String L11GT1X = "FireStrikeGt1X";
        public static readonly String L11GT2X = "FireStrikeGt2X";
        public static readonly String L11PTX = "FireStrikePhysicsX";
        public static readonly String L11CTX = "FireStrikeCombinedX";

        /// <summary>
        /// Neither of these names is entered in any table here, so getScoreTypeByScoreName returns
        /// UNKNOWN for them and getTestNameByScoreName returns "".
        /// </summary>
        public static readonly String L11Interactive = "FireStrikeInteractive";
        public static readonly String All = "AllWorkloads";

		//Demos
		public static readonly String L9Demo = "IceStormDemo";
		/// <summary>
		/// Demos are listed in TestParts and map to ScoreType.DEMO, but ScoreAffectingTestParts
		/// leaves them out.
		/// </summary>
		public static readonly String L10Demo = "CloudGateDemo";
		public static readonly String L11DemoP = "FireStrikeDemoP";
		public static readonly String L11DemoX = "FireStrikeDemoX";

		//Interactive mode
		public static readonly String Interactive = "interactive";

		//SilentMode
		public static readonly String ConfigPath = "config_path";
		/// <summary>
		/// Keys for the silent mode options.
		/// </summary>
		public static readonly String EnableAudio = "enable_audio";
		public static readonly String Loop = "loop";

		//SystemInfo
		public static readonly String ResultId = "result_id";
		/// <summary>
		/// Keys for the system info fields.
		/// </summary>
		public static readonly String SetName = "set_name";
		public static readonly String WorkloadName = "workload_name";
		public static readonly String DirectXFeatureLevel = "directx_feature_level";
		public static readonly String WindowMessageId = "window_message_id";

        //Scores
        public static readonly string IceStormOverallScore = "IceStormOverallScore";
        /// <summary>
        /// The Pascal case score names are shared with ScoreNameToScoreType, TestScores and
        /// ComponentTestScores, so a renamed score must be changed in all three.
        /// </summary>
        public static readonly string IceStormGraphicsScore = "IceStormGraphicsScore";
        public static readonly string IceStormPhysicsScore = "IceStormPhysicsScore";

        public static readonly string CloudGateOverallScore = "CloudGateOverallScore";
        public static readonly string CloudGateGraphicsScore = "CloudGateGraphicsScore";
        public static readonly string CloudGatePhysicsScore = "CloudGatePhysicsScore";

        /// <summary>
        /// The X and P score sets have a combined score; IceStorm and CloudGate do not.
        /// </summary>
        public static readonly String FireStrikeOverallScoreX = "FireStrikeOverallScoreX";
        public static readonly String FireStrikeGraphicsScoreX = "FireStrikeGraphicsScoreX";
        public static readonly String FireStrikePhysicsScoreX = "FireStrikePhysicsScoreX";
        public static readonly String FireStrikeCombinedScoreX = "FireStrikeCombinedScoreX";

        public static readonly String FireStrikeOverallScoreP = "FireStrikeOverallScoreP";
        public static readonly String FireStrikeGraphicsScoreP = "FireStrikeGraphicsScoreP";
        public static readonly String FireStrikePhysicsScoreP = "FireStrikePhysicsScoreP";
        public static readonly String FireStrikeCombinedScoreP = "FireStrikeCombinedScoreP";

        //Preset
        public static readonly String PresetL11Performance = "fl11_performance";
        /// <summary>
        /// TestDefaultPresets uses these values; FireStrikeP and FireStrikeX get different presets.
        /// </summary>
        public static readonly String PresetL11Extreme = "fl11_extreme";
        public static readonly String PresetL10 = "fl10";
        public static readonly String PresetL9 = "fl9";

        //Editions
        public static readonly String Professional = "professional";

        /// <summary>
        /// Extension without a leading dot.
        /// </summary>
        public static readonly string FileNameExtension = "3dmark-result";

        /// <summary>
        /// The four runnable test names, in a fixed order. The ReadOnlyCollection wrapper throws
        /// NotSupportedException on Add or Remove.
        /// </summary>
        public static readonly IList<String> Tests = new ReadOnlyCollection<String>(
            new List<String>() {
                IceStorm,
				CloudGate,
				FireStrikeP,
				FireStrikeX
        });

        /// <summary>
        /// Maps each test to every part it runs, with the demo first, then the game tests and
        /// physics, and the combined part last for the FireStrike variants. Only the inner lists
        /// are read-only. The outer Dictionary is one shared instance, so any change to it is seen
        /// by every caller.
        /// </summary>
        public static readonly IDictionary<string, IList<string>> TestParts = new Dictionary<string, IList<string>>() {
			{
				IceStorm,
				new ReadOnlyCollection<string>(new List<string>() {
						L9Demo,L9GT1,L9GT2,L9PT
				})
			},
			{
				CloudGate,
				new ReadOnlyCollection<string>(new List<string>() {
						L10Demo,L10GT1,L10GT2,L10PT
				})
			},
			{
				FireStrikeP,
				new ReadOnlyCollection<string>(new List<string>() {
						L11DemoP,L11GT1P,L11GT2P,L11PTP,L11CTP
				})
			},
			{
				FireStrikeX,
				new ReadOnlyCollection<string>(new List<string>() {
						L11DemoX,L11GT1X,L11GT2X,L11PTX,L11CTX
				})
			}
		};

        /// <summary>
        /// The demo is left out of these lists; the game, physics and combined tests count here.
        /// </summary>
        public static readonly IDictionary<String, IList<String>> ScoreAffectingTestParts = new Dictionary<string, IList<String>>() {
			{
                IceStorm,
				new ReadOnlyCollection<String>(new List<String>() {
						L9GT1,L9GT2,L9PT
				})
			},
			{
                CloudGate,
				new ReadOnlyCollection<String>(new List<String>() {
						L10GT1,L10GT2,L10PT
				})
			},
			{
                FireStrikeP,
				new ReadOnlyCollection<String>(new List<String>() {
						L11GT1P,L11GT2P,L11PTP,L11CTP
				})
			},
			{
                FireStrikeX,
				new ReadOnlyCollection<String>(new List<String>() {
						L11GT1X,L11GT2X,L11PTX,L11CTX
				})
			}
		};

        /// <summary>
        /// Classifies both part names and score names. Every name in TestParts and in TestScores
        /// has exactly one entry here, so getScoreTypeByScoreName never returns UNKNOWN for them. A
        /// duplicate key in this initializer would throw ArgumentException while the type
        /// initializes, and that surfaces as TypeInitializationException on the first use of Id.
        /// </summary>
        public static readonly IDictionary<string, ScoreType> ScoreNameToScoreType = new Dictionary<string, ScoreType>() {
            { L9Demo, ScoreType.DEMO },
            { L9GT1, ScoreType.GAME_TEST_1 },
            { L9GT2, ScoreType.GAME_TEST_2 },
            { L9PT, ScoreType.PHYSICS_TEST },

            { L10Demo, ScoreType.DEMO },
            { L10GT1, ScoreType.GAME_TEST_1 },
            { L10GT2, ScoreType.GAME_TEST_2 },
            { L10PT, ScoreType.PHYSICS_TEST },

            { L11DemoP, ScoreType.DEMO },
            { L11GT1P, ScoreType.GAME_TEST_1 },
            { L11GT2P, ScoreType.GAME_TEST_2 },
            { L11PTP, ScoreType.PHYSICS_TEST },
            { L11CTP, ScoreType.COMBINED_TEST },

            { L11DemoX, ScoreType.DEMO },
            { L11GT1X, ScoreType.GAME_TEST_1 },
            { L11GT2X, ScoreType.GAME_TEST_2 },
            { L11PTX, ScoreType.PHYSICS_TEST },
            { L11CTX, ScoreType.COMBINED_TEST },

            { IceStormOverallScore, ScoreType.OVERALL_SCORE },
            { IceStormGraphicsScore, ScoreType.GRAPHICS_SCORE },
            { IceStormPhysicsScore, ScoreType.PHYSICS_SCORE },

            { CloudGateOverallScore, ScoreType.OVERALL_SCORE },
            { CloudGateGraphicsScore, ScoreType.GRAPHICS_SCORE },
            { CloudGatePhysicsScore, ScoreType.PHYSICS_SCORE },

            { FireStrikeOverallScoreX, ScoreType.OVERALL_SCORE },
            { FireStrikeGraphicsScoreX, ScoreType.GRAPHICS_SCORE },
            { FireStrikePhysicsScoreX, ScoreType.PHYSICS_SCORE },
            { FireStrikeCombinedScoreX, ScoreType.COMBINED_SCORE },

            { FireStrikeOverallScoreP, ScoreType.OVERALL_SCORE },
            { FireStrikeGraphicsScoreP, ScoreType.GRAPHICS_SCORE },
            { FireStrikePhysicsScoreP, ScoreType.PHYSICS_SCORE },
            { FireStrikeCombinedScoreP, ScoreType.COMBINED_SCORE },
		};

        /// <summary>
        /// This is TestScores for the same test without its overall score. For example, IceStorm
        /// has graphics and physics here but no IceStormOverallScore.
        /// </summary>
        public static readonly IDictionary<string, IList<string>> ComponentTestScores = new Dictionary<string, IList<string>>() {
            {
                IceStorm,
                new ReadOnlyCollection<string>(new List<string>() {
                        IceStormGraphicsScore,
                        IceStormPhysicsScore
                })
            },
            {
                CloudGate,
                new ReadOnlyCollection<string>(new List<string>() {
                        CloudGateGraphicsScore,
                        CloudGatePhysicsScore
                })
            },
            {
                FireStrikeP,
                new ReadOnlyCollection<string>(new List<string>() {
                        FireStrikeGraphicsScoreP,
                        FireStrikePhysicsScoreP,
                        FireStrikeCombinedScoreP,
                })
            },
            {
                FireStrikeX,
                new ReadOnlyCollection<string>(new List<string>() {
                        FireStrikeGraphicsScoreX,
                        FireStrikePhysicsScoreX,
                        FireStrikeCombinedScoreX,
                })
            }
        };

        /// <summary>
        /// Each list starts with the test's overall score, followed by the same entries that
        /// ComponentTestScores holds, in the same order.
        /// </summary>
        public static readonly IDictionary<string, IList<string>> TestScores = new Dictionary<string, IList<string>>() {
            {
                IceStorm,
                new ReadOnlyCollection<string>(new List<string>() {
                        IceStormOverallScore,
                        IceStormGraphicsScore,
                        IceStormPhysicsScore
                })
            },
            {
                CloudGate,
                new ReadOnlyCollection<string>(new List<string>() {
                        CloudGateOverallScore,
                        CloudGateGraphicsScore,
                        CloudGatePhysicsScore
                })
            },
            {
                FireStrikeP,
                new ReadOnlyCollection<string>(new List<string>() {
                        FireStrikeOverallScoreP,
                        FireStrikeGraphicsScoreP,
                        FireStrikePhysicsScoreP,
                        FireStrikeCombinedScoreP,
                })
            },
            {
                FireStrikeX,
                new ReadOnlyCollection<string>(new List<string>() {
                        FireStrikeOverallScoreX,
                        FireStrikeGraphicsScoreX,
                        FireStrikePhysicsScoreX,
                        FireStrikeCombinedScoreX,
                })
            }
        };

        /// <summary>
        /// Each of the four tests gets one preset name. A test name that is not in Tests has no
        /// entry, and the indexer throws KeyNotFoundException for it.
        /// </summary>
        public static readonly IDictionary<string, string> TestDefaultPresets = new Dictionary<string, string>() {
            { IceStorm, PresetL9 },
            { CloudGate, PresetL10 },
            { FireStrikeP, PresetL11Performance },
            { FireStrikeX, PresetL11Extreme }
        };

        /// <summary>
        /// Removes the variant from the two FireStrike tests, so both FireStrikeP and FireStrikeX
        /// become FireStrike. IceStorm and CloudGate map to themselves.
        /// </summary>
        public static readonly IDictionary<string, string> TestNameWithoutPresetLetter = new Dictionary<string, string>() {
            { IceStorm, IceStorm },
            { CloudGate, CloudGate },
            { FireStrikeP, FireStrike },
            { FireStrikeX, FireStrike }
        };


        //The test name when the associated test part
        //(can be score or just part which has affect on
        //the scores) name is given
        public static System.String getTestNameByScoreName(String testPartScoreName)
        {
            // Score names are searched before part names. Each name appears in only one list
            // across both tables, so the result does not depend on the order in which the
            // Dictionary is enumerated. For example, "FireStrikeGt1X" is in no TestScores list, so
            // the second loop finds it under FireStrikeX.
            foreach (var testPair in Id.TestScores)
            {
                if (testPair.Value.Contains(testPartScoreName))
                    return testPair.Key;
            }

            foreach (var testPair in Id.TestParts)
            {
                if (testPair.Value.Contains(testPartScoreName))
                    return testPair.Key;
            }

            // An unknown name, or null, gives an empty string rather than null, because
            // List.Contains(null) simply returns false.
            return "";
        }

        public static ScoreType getScoreTypeByScoreName(string scoreName)
        {
            // A null scoreName makes ContainsKey throw ArgumentNullException instead of returning
            // UNKNOWN.
            if (ScoreNameToScoreType.ContainsKey(scoreName))
                return ScoreNameToScoreType[scoreName];
            
            return ScoreType.UNKNOWN;
        }

        /// <summary>
        /// Only test part names are checked, never score names. For example, FireStrikeX with
        /// COMBINED_TEST finds L11CTX and returns true, while IceStorm with COMBINED_TEST returns
        /// false. Asking about OVERALL_SCORE returns false for every test, and an unknown testName
        /// throws KeyNotFoundException.
        /// </summary>
        public static Boolean TestHasScoreType(String testName, ScoreType scoreType)
        {
            foreach (String testPart in Id.TestParts[testName])
            {
                if (Id.getScoreTypeByScoreName(testPart) == scoreType)
                    return true;
            }

            return false;
        }

        public static string GetTestNameWithoutPresetLetter(string testName)
        {
            // The indexer throws KeyNotFoundException for any name other than the four tests;
            // "FireStrike" itself is one such name.
            return TestNameWithoutPresetLetter[testName];
        }
    }
}
