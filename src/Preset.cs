/*
 * Wraps one Preset.Enum value and exposes it as a setting with a fixed name, an identifier, a text
 * value and a code letter. The value is set only in the constructor, so each instance keeps one
 * preset for its lifetime.
 */
namespace UICore.Code
{
    public sealed class Preset : ISetting
    {
        public enum Enum
        {
            Default,
            Custom,
            FL9,
            FL10,
            FL11Performance,
            FL11Extreme,
        }

        #region Member variables

        private Enum m_Enumeration;

        #endregion

        #region Construction

        public Preset(Enum enumeration)
        {
            m_Enumeration = enumeration;
        }

        #endregion

        #region ISetting
        public Enum Enumeration()
        {
            return m_Enumeration;
        }

        public string Name()
        {
            return "Preset";
        }

        public string NameId()
        {
            return Id.Preset;
        }

        /// <summary>
        /// Default, like any value outside the listed cases, gives an empty string.
        /// </summary>
        public string TextValue()
        {
            switch (m_Enumeration)
            {
                case Enum.Custom:
                    return "custom";
                case Enum.FL9:
                    return "fl9";
                case Enum.FL10:
                    return "fl10";
                case Enum.FL11Performance:
                    return "fl11_performance";
                case Enum.FL11Extreme:
                    return "fl11_extreme";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Only the two FL11 presets have a code letter, P for FL11Performance and X for
        /// FL11Extreme. Every other value gives an empty string.
        /// </summary>
        public string CodeLetter()
        {
            switch (m_Enumeration)
            {
                case Enum.Custom:
                    return "";
                case Enum.FL9:
                    return "";
                case Enum.FL10:
                    return "";
                case Enum.FL11Performance:
                    return "P";
                case Enum.FL11Extreme:
                    return "X";
                default:
                    return "";
            }
        }
        #endregion
    }
}
