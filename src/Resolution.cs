using System.Collections.Generic;

namespace UICore.Code
{
    #region Resolution
    /// <summary>
    /// Resolution setting.
    /// Has only width and height properties.
    /// </summary>
    public sealed class Resolution
    {
        /// <param name="width">Requested width.</param>
        /// <param name="height">Requested height.</param>
        public Resolution(int width, int height)
        {
            Width = new BasicSetting(Id.ScreenWidth, width);
            Height = new BasicSetting(Id.ScreenHeight, height);
        }

        public BasicSetting Width { get; set; }
        public BasicSetting Height { get; set; }

        #region Native

        /// <summary>
        /// Returns string that is in format "{Width} x {Height} ({x:y})", where {x:y} is detected based on given Width and Height.
        /// </summary>
        /// <returns>"Width x Height (X:Y)", e.g. "1280 x 720 (16:9)"</returns>
        public override string ToString()
        {
            string value = Width.TextValue() + " x " + Height.TextValue();

            int width = Width.ValueAsInteger();
            int height = Height.ValueAsInteger();

            // Ratios are checked by cross-multiplying, so only exact ratios get a label, e.g. 1280
            // x 800 gives 16:10.
            if (width * 10 == height * 16)
            {
                value += " (16:10)";
            }
            else if (width * 9 == height * 16)
            {
                value += " (16:9)";
            }
            else if (width * 3 == height * 4)
            {
                value += " (4:3)";
            }
            else if (width * 4 == height * 5)
            {
                value += " (5:4)";
            }

            // Added after any ratio label, giving "1920 x 1080 (16:9) (1080p)".
            if (width == 1920 && height == 1080)
            {
                value += " (1080p)";
            }
            else if (width == 1280 && height == 720)
            {
                value += " (720p)";
            }

            return value;
        }
        #endregion
    }
    #endregion

    #region Comparer
    /// <summary>
    /// Comparer for resolutions. Use only with resolutions that have Windows reported width/height.
    /// </summary>
    public class ResolutionEqualityComparer : IEqualityComparer<Resolution>
    {
        public bool Equals(Resolution x, Resolution y)
        {
            return x.Width.ValueAsInteger() == y.Width.ValueAsInteger() &&
                   x.Height.ValueAsInteger() == y.Height.ValueAsInteger();
        }

        public int GetHashCode(Resolution obj)
        {
            var hashW = obj.Width.ValueAsInteger();
            // XOR of width and height, so swapped dimensions collide; this only affects hashing,
            // not equality.
            return hashW.GetHashCode() ^ obj.Height.ValueAsInteger().GetHashCode();
        }
    }
    #endregion
}
