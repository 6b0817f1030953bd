/*
 * Holds a named setting as text, converting integers to text on the way in and parsing them back
 * on request; the single-argument constructor starts with an empty value.
 */
using System;

namespace UICore.Code
{
    public class BasicSetting :ISetting
    {
        private string m_Name;
        private string m_TextValue;

        public BasicSetting(string name)
        {
            m_Name = name;
            m_TextValue = "";
        }

        public BasicSetting(string name, int value)
        {
            m_Name = name;
            m_TextValue = value.ToString();
        }

        public BasicSetting(string name, string value)
        {
            m_Name = name;
            m_TextValue = value;
        }

        public void SetValue(int num)
        {
            m_TextValue = num.ToString();
        }

        public void SetValue(string text)
        {
            m_TextValue = text;
        }

        public int ValueAsInteger()
        {
            // Int32.Parse throws FormatException for text that is not an integer, including the
            // empty default value.
            return Int32.Parse(m_TextValue);
        }

        public string Name()
        {
            return m_Name;
        }

        public string TextValue()
        {
            return m_TextValue;
        }
    }
}
