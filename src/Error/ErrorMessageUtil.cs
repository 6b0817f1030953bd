/*
 * Recognises error kinds by substrings of an error message, and extracts the setting name that
 * follows the word "Setting".
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace UICore.Code.Error
{
    public class ErrorMessageUtil
    {
        public static bool IsFocusLostError(string errorMessage)
        {
            return (errorMessage != null) && errorMessage.Contains("window_focus_lost");
        }

        public static bool IsCustomSettingInDefaultRunError(string errorMessage)
        {
            return (errorMessage != null) && errorMessage.Contains("setting_not_supported_in_default_run");
        }

        /// <summary>
        /// For "Setting Resolution rejected" the group gives "Resolution"; with no match the result
        /// is an empty string.
        /// </summary>
        public static String GetSetting(string errorMessage)
        {
            Regex regex = new Regex("Setting (?<setting>[\\w]+)");
            Match match = regex.Match(errorMessage);
            if (match.Success)
            {
                return match.Groups["setting"].Value;
            }

            return "";
        }
    }
}
