/*
 * Checks the adapter list that GraphicsDeviceCaps.Initialize built in the Startup fixture: one
 * adapter, which is also the best one, at feature level 11_0 and listing each of three default
 * resolutions.
 */
using System.Linq;
using UICore.Code;
using Xunit;

namespace UICore.Tests
{
    [Collection("UICore")]
    public class GraphicsDeviceCapsTests
    {
        [Fact]
        public void AdaptersComeWithFeatureLevelAndEachDefaultResolutionOnce()
        {
            GraphicsDeviceCaps caps = Assert.Single(GraphicsDeviceCaps.Instances);
            Assert.Same(caps, GraphicsDeviceCaps.BestInstance);
            Assert.True(caps.WasInitializationSuccessful);
            Assert.Equal("11_0", caps.DxFeatureLevel.TextValue());
            foreach (var size in new[] { new[] { 2560, 1440 }, new[] { 1920, 1080 }, new[] { 1280, 720 } })
            {
                // Requiring a count of exactly one fails both on a missing resolution and on a
                // duplicate.
                Assert.Equal(1, caps.Resolutions.Count(r => r.Width.ValueAsInteger() == size[0] && r.Height.ValueAsInteger() == size[1]));
            }
        }
    }
}
