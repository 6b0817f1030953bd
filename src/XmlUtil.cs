/*
 * Helpers for building and reading XML with System.Xml. Entries are stored as child elements named
 * setting or info, each holding a name element and a value element. The SetSetting overloads
 * format typed values culture-invariantly and pass them to SetNameValueNode, which replaces any
 * earlier entry with the same name; GetNameValueNode reads a value back. Both build their XPath
 * lookups with XPathLiteral, so names containing quotes still match.
 */
using System;
using System.IO;
using System.Xml;
using System.Globalization;
using System.Xml.Linq;
using System.Text.RegularExpressions;
using System.Linq;

namespace UICore.Code
{
    public class XmlUtil
    {

        
        public static XElement convertToLinqXml(XmlDocument xml)
        {
            // Serialises to text and parses it again, so the returned XElement is a separate tree
            // from the XmlDocument.
            return XElement.Parse(XmlDocumentToString(xml));
        }

        public static String XmlDocumentToString(XmlDocument xml)
        {
            StringWriter sw = new StringWriter();

            xml.Save(sw);

            return sw.ToString();
        }

        public static XmlElement AppendChild(XmlDocument parent, String name)
        {
            XmlElement e = parent.CreateElement(name);
            parent.AppendChild(e);
            return e;
        }

        public static XmlElement AppendChild(XmlElement parent, String name)
        {
            // The element is created through OwnerDocument because a node can only be appended to
            // a parent in the same document.
            XmlElement e = parent.OwnerDocument.CreateElement(name);
            parent.AppendChild(e);
            return e;
        }

        public static void SetCData(XmlElement element, String cData)
        {
            RemoveChildren(element);
            element.AppendChild(element.OwnerDocument.CreateCDataSection(cData));
        }
        
        public static void SetText(XmlElement element, String text)
        {
            RemoveChildren(element);
            element.AppendChild(element.OwnerDocument.CreateTextNode(text));
        }

        public static void RemoveChildren(XmlNode node)
        {
            // Removes children from the end until none remain; a node with no children is left
            // unchanged.
            while(node.LastChild != null)
            {
                node.RemoveChild(node.LastChild);
            }
        }

        public static void SetSetting(XmlElement settings, ISetting setting)
        {
            // A null setting is ignored, leaving any existing entry in place.
            if (setting == null)
            {
                return;
            }

            SetSetting(settings, setting.Name(), setting.TextValue());
        }

        public static void SetSetting(XmlElement settings, String name, Double value)
        {
            String stringValue = value.ToString(NumberFormatInfo.InvariantInfo);

            SetSetting(settings, name, stringValue);
        }

        public static void SetSetting(XmlElement settings, String name, float value)
        {
            String stringValue = value.ToString(NumberFormatInfo.InvariantInfo);

            SetSetting(settings, name, stringValue);
        }

        public static void SetSetting(XmlElement settings, String name, int intValue)
        {
            String stringValue = intValue.ToString(NumberFormatInfo.InvariantInfo);

            SetSetting(settings, name, stringValue);
        }

        public static void SetSetting(XmlElement settings, String name, bool booleanSetting)
        {
            // Booleans are stored as 1 or 0, not as True or False.
            String stringValue = booleanSetting ? "1" : "0";

            SetSetting(settings, name, stringValue);
        }

        public static void SetSetting(XmlElement settings, String name, String value)
        {
            // A null value is ignored, so an existing entry with this name is kept rather than
            // removed.
            if(value == null)
            {
                return;
            }

            SetNameValueNode(settings, "setting", name, value);
        }

        public static void SetInfo(XmlElement settings, String name, String value)
        {
            if (value == null)
            {
                return;
            }

            SetNameValueNode(settings, "info", name, value);
        }

        public static void SetNameValueNode(XmlElement parentNode, String nodeType, String name, String value)
        {
            XmlDocument doc = parentNode.OwnerDocument;

            // Only the first entry with a matching name is found and removed, so that the new
            // entry replaces it instead of duplicating it.
            XmlElement existingNode = parentNode.SelectSingleNode(nodeType + "[name=" + XPathLiteral(name) + "]") as XmlElement;

            if (existingNode != null)
            {
                existingNode.ParentNode.RemoveChild(existingNode);
            }


            XmlElement node = doc.CreateElement(nodeType);
            // The new entry is appended last, so replacing a setting moves it after its siblings.
            parentNode.AppendChild(node);

            XmlElement nameElement = doc.CreateElement("name");
            node.AppendChild(nameElement);
            // InnerXml parses the name as markup rather than as plain text.
            nameElement.InnerXml = name;

            XmlElement valueElement = doc.CreateElement("value");
            node.AppendChild(valueElement);

            // Values made only of spaces, dots, commas, underscores, hyphens, letters and digits
            // become plain text; anything else, for example a<b, goes into a CDATA section. An
            // empty value also matches and becomes an empty text node.
            Match m = Regex.Match(value, "^[ .,_A-Za-z0-9\\-]*$");

            if (m.Success)
            {
                XmlUtil.SetText(valueElement, value);
            }
            else
            {
                XmlUtil.SetCData(valueElement, value);
            }
        }

        public static String GetNameValueNode(XmlElement parentNode, String nodeType, String name)
        {
            XmlElement existingNode = parentNode.SelectSingleNode(nodeType + "[name=" + XPathLiteral(name) + "]/value") as XmlElement;

            if(existingNode == null)
            {
                return null;
            }

            // InnerText joins text and CDATA children, so a value reads back the same whichever
            // way it was stored.
            return existingNode.InnerText;
        }

        private static String XPathLiteral(String value)
        {
            if (value == null)
            {
                // Null becomes an empty string literal, which matches only entries whose name is
                // empty.
                return "\"\"";
            }

            if (!value.Contains("\""))
            {
                return "\"" + value + "\"";
            }

            if (!value.Contains("'"))
            {
                return "'" + value + "'";
            }

            // A value holding both quote kinds is split at each double quote. For example, a"b'c
            // becomes concat("a", '"', "b'c").
            return "concat(\"" + value.Replace("\"", "\", '\"', \"") + "\")";
        }
    }
}
