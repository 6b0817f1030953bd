/*
 * Reads trimmed child-element text from XML nodes, giving empty text or zero when the child is
 * missing.
 */
using System;
using System.Xml;

namespace UiCore.Code.Monitoring
{
    public class XmlUtils
    {
        public static string ExtractString(XmlNode node, string name)
        {
            if (node[name] != null)
                return node[name].InnerText.Trim();
            else
                return "";
        }

        /// <summary>
        /// Parses with invariant culture. Rounding to one decimal applies only to positive values,
        /// so 59.96 becomes 60.0.
        /// </summary>
        public static double ExtractDouble(XmlNode node, string name, bool round)
        {
            double result = 0.0;
            string text = ExtractString(node, name);
            if (text.Length > 0)
                result = double.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
            if (result > 0)
                return round ? Math.Round(result, 1) : result;
            else
                return result;
        }

        /// <summary>
        /// The cast truncates toward zero, so 2.9 becomes 2.
        /// </summary>
        public static int ExtractInt(XmlNode node, string name)
        {
            return (int)ExtractDouble(node, name, false);
        }
    }
}
