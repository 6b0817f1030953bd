/*
 * Represents a feature level as a major and a minor number exposed through the setting interface
 * under a fixed name. TextValue and ToString share the same text form, and the parameterless
 * constructor gives 0_0.
 */
using System;
using System.Globalization;

namespace UICore.Code
{
    public sealed class DxFeatureLevel : ISetting
    {
        public DxFeatureLevel()
        {
            MajorVersion = 0;
            MinorVersion = 0;
        }

        public DxFeatureLevel(int majorVersion, int minorVersion)
        {
            MajorVersion = majorVersion;
            MinorVersion = minorVersion;
        }

        public int MajorVersion
        {
            get;
            set;
        }

        public int MinorVersion
        {
            get;
            set;
        }

        public override string ToString()
        {
            return TextValue();
        }

        public string Name()
        {
            return "DxFeatureLevel";
        }

        public string TextValue()
        {
            IFormatProvider formatProvider = CultureInfo.InvariantCulture.NumberFormat;
            // Invariant formatting keeps the text identical across cultures; major 11 and minor 1
            // give "11_1".
            return MajorVersion.ToString(formatProvider) + "_" + MinorVersion.ToString(formatProvider);
        }
    }
}
