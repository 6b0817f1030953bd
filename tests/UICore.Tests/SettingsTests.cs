/*
 * Checks Settings defaults and the values forcePreset applies per preset, how FullTestLoop is
 * reset, Resolution labels and comparison, the texts and code letters of Preset and
 * DxFeatureLevel, and TestSelection counting. One Settings object is carried through several
 * presets in turn, so each check sees the values the last forcePreset left.
 */
using UICore.Code;
using Xunit;

namespace UICore.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void EachPresetSetsItsValues()
        {
            var settings = new Settings();
            // New settings start at 1280 x 720, feature level 11_0 and window mode on.
            Assert.Equal("1280 x 720 (16:9) (720p)", settings.Resolution.ToString());
            Assert.Equal("11_0", settings.DirectXFeatureLevel.TextValue());
            Assert.True(settings.EnableWindowMode);

            // The FL9 preset turns window mode off.
            settings.forcePreset(new Preset(Preset.Enum.FL9));
            Assert.Equal(1, settings.SurfaceShadowSampleCount);
            Assert.False(settings.EnableWindowMode);

            settings.forcePreset(new Preset(Preset.Enum.FL10));
            Assert.Equal(4, settings.SurfaceShadowSampleCount);
            Assert.Equal(1280, settings.Resolution.Width.ValueAsInteger());

            settings.forcePreset(new Preset(Preset.Enum.FL11Performance));
            Assert.Equal("1920 x 1080 (16:9) (1080p)", settings.Resolution.ToString());
            Assert.Equal(5, settings.AmbientOcclusionDirectionCount);
            Assert.Equal(2, settings.DofQuality);

            // FullTestLoop is set just before forcing a preset, to show that forcing the preset
            // clears it.
            settings.FullTestLoop = true;
            settings.forcePreset(new Preset(Preset.Enum.FL11Extreme));
            Assert.Equal(2560, settings.Resolution.Width.ValueAsInteger());
            Assert.Equal("anisotropic", settings.TextureFilteringMode);
            Assert.Equal(16, settings.MaxAFAnisotropy);
            Assert.Equal(1.5f, settings.VolumetricSampleCount);
            Assert.False(settings.FullTestLoop);

            // Custom also sets values, such as a shadow map size of 2048.
            settings.forcePreset(new Preset(Preset.Enum.Custom));
            Assert.Equal(2048, settings.MaxShadowMapSize);
            settings.forcePreset(new Preset(Preset.Enum.FL9));
            // FullTestLoop stays false after a further preset.
            Assert.False(settings.FullTestLoop);
        }

        [Fact]
        public void ResolutionsAreLabelledByExactRatio()
        {
            Assert.Equal("1280 x 800 (16:10)", new Resolution(1280, 800).ToString());
            Assert.Equal("1024 x 768 (4:3)", new Resolution(1024, 768).ToString());
            Assert.Equal("1280 x 1024 (5:4)", new Resolution(1280, 1024).ToString());
            // A size without an exact ratio gets no ratio label.
            Assert.Equal("1000 x 999", new Resolution(1000, 999).ToString());
            var comparer = new ResolutionEqualityComparer();
            Assert.True(comparer.Equals(new Resolution(800, 600), new Resolution(800, 600)));
            // The comparer tells the orientation apart: 800 x 600 is not 600 x 800.
            Assert.False(comparer.Equals(new Resolution(800, 600), new Resolution(600, 800)));
        }

        [Fact]
        public void PresetsAndFeatureLevelsGiveTheirTexts()
        {
            // The default preset has an empty text, and FL9 has an empty code letter.
            Assert.Equal("", new Preset(Preset.Enum.Default).TextValue());
            Assert.Equal("custom", new Preset(Preset.Enum.Custom).TextValue());
            Assert.Equal("fl10", new Preset(Preset.Enum.FL10).TextValue());
            Assert.Equal("fl11_extreme", new Preset(Preset.Enum.FL11Extreme).TextValue());
            Assert.Equal("", new Preset(Preset.Enum.FL9).CodeLetter());
            Assert.Equal("P", new Preset(Preset.Enum.FL11Performance).CodeLetter());
            Assert.Equal("X", new Preset(Preset.Enum.FL11Extreme).CodeLetter());
            Assert.Equal("10_1", new DxFeatureLevel(10, 1).ToString());
        }

        [Fact]
        public void TestSelectionCountsEveryFlag()
        {
            var selection = new TestSelection();
            Assert.False(selection.IsSomeSelected());
            // The interactive flag counts like any test flag.
            selection.interactive = true;
            Assert.True(selection.IsSingleTest());
            selection.L9Demo = true;
            selection.L10CT = true;
            // Three flags are set, so the count is 3 and the selection is no longer a single test.
            Assert.Equal(3, selection.SelectedTestCount());
            Assert.False(selection.IsSingleTest());
        }
    }
}
