/*
 * Turns a raw license key string into a validation result holding an edition, a watermark label
 * and a status. The edition is first worked out offline and is then optionally confirmed through
 * an online messenger. ValidateKey parses the key and calls GetEditionOffline. GetEditionOffline
 * consults the watermark table and the disabled set, both keyed by the string from
 * GetSha512Base64Hash. When activation is requested, DoOnlineActivation runs, and it only changes
 * results for the Professional edition. The two tables are static and shared by all instances,
 * while each instance owns its messenger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Minotec.BenchmarkUtility;

namespace UICore.Code
{
    /// <summary>
    /// Each instance builds its own messenger in the constructor, so the messenger must be
    /// configured there before ValidateKey is called with activateOnline true.
    /// </summary>
    class KeyValidator
    {
        /// <summary>
        /// IsDisabled tests key hashes against this set; a hash in it stops the key from getting
        /// any edition above Basic.
        /// </summary>
        private static readonly HashSet<string> m_DisabledKeys = new HashSet<string>(); // Keys disabled
        /// <summary>
        /// Maps a key hash to a watermark label. A hit makes GetEditionOffline return Developer
        /// before the key's own validity is checked at all. A duplicate hash in this initializer
        /// would throw while the type initializes.
        /// </summary>
        private static readonly Dictionary<string, string> m_Watermarks = new Dictionary<string, string>() // Keys with watermarks (OEM keys)
        {
            // keys with watermarks
            { "WTPcvmlqTfnG+QCwOgTVXj1ZbzkiWQrhjZSsE/Lhj3VKqP1bc4fqmdaYYsAD7tlzxroToaY7kcA8V3iBdINc9w==", "Minotec" },
            { "HwREXRqg9HuvF4IKrwQGeAuqhCU7YK+/X6fDo995eMKPBwHNLnUJQ3ZfFwNFFYXuNJa/gMd0gK9oP+8Tb5M96Q==", "Partner A" },
            { "0V5hvWzpOmRjxmprZAXLNVZTCUEakx/sx8Ws6plUr1UYN2BY5Bo3sRXoxQmfug8fkJD4B1C39sH/zpTURlOSaA==", "Partner B" },
            { "ZcHgOZF27Bj/NgVCMSuTKi/pLXInRqwFs0UzgDhGwGNaGi1PBJvg5FsP6LYLvZUBZz7StZKh0KovnoAYzrXeZw==", "Partner C" },
            { "094EMOpvMz05UA0ZAr7hidmg4hvB11hbIl90biXdwUvuHBxaQk+eiUsymZQY1R0Y/xxWBZsBrmnz9A7Te9AQDw==", "Partner D" },
            { "8wC16lqN44E96VActTnHG2UKb5igphAenQp4PPDRuT2FGnOT7rCLech5ZQN/RKfB5kLLxP+8nQlVDMUKlhX6zQ==", "Partner E" },
            { "YwJlyR9qY4AliIJ2g4jDYwtnZNuM34e0SS3I3vEckN6/mcoKiZHDvQJNq9G/DNbXzyg6/uaikb5jSsf3d0StRQ==", "Partner F" },
            { "gwpvVhmmMLVyWtDAChy9TUCU3Y97A7k1ZRQQ2cbZnwCyxxUsEgPVTdYAMMThRYjZ9s8Lh0BiwQjf6zU0IrRZxg==", "Partner G" },
            { "yh7S5LybuF+8Jm3KXa1yfa8npygexYY1VZC78cyoJUt8FeiI5gtOZFQslFSqckpPMfnbeCR35GA7ELcvhkcABQ==", "Partner H" },
            { "meKZ80fekSB9MX7m6D8Cx57FOjyMEdIyiM0Xg+aZf8qqy8DGsOcOwI+mH+1RQ++QfBiPXfTSPltd7urHVCVOtw==", "Partner I" },
            { "Jjyhh/w5ahUcQWw9qBQB9IdRxDOu6/5oJN5wf4HJKpxc9R8p81zGrBlJ4ma3a5CYQGikudqLH3ZJrOcxwhiOkw==", "Partner J" },
            { "oQcqI/N+Vv1XTYlLOaXQZymqvpvlb7PxoKv11x2Wuuy/bfZ9eWv/WytvYVLsK29BlSoGswefMdzP0CyHfJ2Ntg==", "Partner K" },
            { "iDJZ6I6zq3ATEv+hBvKqMM0Q3NpKnzgli03VgGODkMqIHxia6/auBcCmcT0N766psdUH+Bm0dndAbACDqREwsg==", "Partner L" },
            { "C+YDf6jh8IvQ5tMSnQyn26LZoIzwCkPG6z6Pm57FvveHtOlM4B5Q+dUYaCiQ+9Ss41B1Dl3a/WoePrxOmoTI1Q==", "Partner M" },
            { "WGEUs8CbH45OvJaEF7bYkG6w97hIyhWtVhGkHdv70Lia4e0K9MyfFbU/o5dkgZ+Fazmv5W7tdrjW0FoqSMM1+A==", "Partner N" },
            { "3LZpPQxkaasyH5+xZx/0U9qld0zvMv2fxiaBERTf3Jwc7G3FTU78omNZn699cJSoaA7dqlNumlLgBW9ja6ESgg==", "Partner O" },
            { "qP6OotgU9gmXKyo2ARoc1B+L9Yh8Ny1nR24/khFm7IoKwRWIMyvqxlz9lRC8RssKrVpWKjQYS61+TOEFGFOS1A==", "Partner P" },
            { "S5f++io1L01KJrDZ9KH2kzGiMysnTXvZkWhQlojrFMNpgb0poNiadOXdwMTFXJph6dZQvimBeIyTJF4diWV7Lw==", "Partner Q" },
            { "lDR9sdu/eHR77ysYOKy6ko3u3AlGoq3TlnsY4jroLh4AM8Szd1BBZ4powB5qEbmb7iNuzXnRqrxzB1Cc2jOMbg==", "Partner R" },
            { "32l0EyA02Chm3GV8DYHw/gK5+sNuFLLfTGQPhB6McxdEafj+UXbeWTPXMEajs2adJwe5tEeI+s1qNHWJvbv2Pw==", "Partner S" },
            { "jljBhZbVNmBEpXGx7QXskxNe16wVJ/qPQGl+eUMaDcBncOZxP/oLxroe0jF6drpFjCjge1zqKdFGBCXaHFPNbw==", "Partner T" },
            { "D3XxO1EA20hHhnJPUHT0RThZ0f4L7TbMOcM+SRVHUwiAXD4my5Ex5CJt7BIIGGklD7oenuUdim96tIibuJY43A==", "Partner M" },
            { "/gFIKuTSHZE7LRYZhR0cFcU4CczfokcDz5cuQSdI+EKEEVuwV+WG1tu6HvZ6xzaqX1YgZDq/FvW58Uab/NEryQ==", "Partner U" },
            { "VrflvOXaVaYeiDfEM7FxQVCunCDr2zwz8BxnsnYfwA0rGh1G1ULtJmcAbGJS14F3z+2n6EFm6sJUBAepcJsGeA==", "Minotec Autotest" }
        };
        private IOnlineMessenger m_OnlineMessenger;

        /// <summary>
        /// Registers one address for each of the three ServerChoice values on the new messenger.
        /// </summary>
        public KeyValidator()
        {
            m_OnlineMessenger = BenchmarkUtilityFactory.CreateOnlineMessenger();
            m_OnlineMessenger.SetUrl(ServerChoice.SERVICE, "http://www.service.example/messaging/3dm");
            m_OnlineMessenger.SetUrl(ServerChoice.DEV, "http://dev.service.example/messaging/3dm");
            m_OnlineMessenger.SetUrl(ServerChoice.LOCAL, "http://localhost/messaging/3dm");
        }

        /// <summary>
        /// A null or empty string returns Invalid with no LicenseKey, without parsing anything. Any
        /// other string is parsed by LicenseKey.ValueOf first. For example, a valid key of type
        /// "ICF" gives Advanced with status Ok, and with activateOnline false that offline result
        /// is returned as it is.
        /// </summary>
        public KeyValidationResult ValidateKey(string rawKey, bool activateOnline)
        {
            LicenseKey key;
            if (rawKey != null  &&  rawKey.Length > 0)
                key = LicenseKey.ValueOf(rawKey);
            else
                return new KeyValidationResult(null, KeyValidationResult.KeyValidationStatus.Invalid);

            // Check if key is offline valid and get the edition
            EditionEnum edition = GetEditionOffline(key);
            if (edition == EditionEnum.Invalid)
                return new KeyValidationResult(key, KeyValidationResult.KeyValidationStatus.Invalid);
            KeyValidationResult localKeyValidation = new KeyValidationResult(key, edition, GetWatermark(key),
                KeyValidationResult.KeyValidationStatus.Ok);

            // If so, check is key online valid
            if (localKeyValidation.Status == KeyValidationResult.KeyValidationStatus.Ok)
            {
                // Online checking happens only on request, and only after the offline result is
                // Ok.
                if (activateOnline)
                    return DoOnlineActivation(localKeyValidation);
            }

            return localKeyValidation;
        }

        private KeyValidationResult DoOnlineActivation(KeyValidationResult offlineResult)
        {
            // key valid in system offline, check online
            bool tmpValid;
            string tmpEdition, tmpSku;
            // Only the key's hash string is passed, together with the UI and system info versions
            // and the current locale. The returned valid flag is then read only on the
            // Professional path below.
            bool onlineInteraction = m_OnlineMessenger.RequestValidateKey(offlineResult.LicenseKey.GetSha512Base64Hash(),
                    VersionNumbers.Instance.UiVersion, VersionNumbers.Instance.SystemInfoVersion,
                    LocaleHolder.Instance.CurrentLocaleNameInStandardFormat, out tmpValid, out tmpEdition, out tmpSku);

            // Other editions, such as Basic, Advanced and Developer, return the offline result
            // whatever the server answered, and also when it could not be reached.
            if (offlineResult.Edition == EditionEnum.Professional)
            {
                if (onlineInteraction == false)
                    // Not possible to validate key
                    // Because we use a PCX-key (trial) the user is not qualified to use Professional edition
                    return new KeyValidationResult(offlineResult, EditionEnum.Basic,
                        KeyValidationResult.KeyValidationStatus.NoOnlineConnectionButRequired);
                if (!tmpValid)
                    // Key was explicitly marked as fake
                    // Because we use a PCX-key (trial) the user is not qualified to use Professional edition
                    return new KeyValidationResult(offlineResult, EditionEnum.Basic,
                        KeyValidationResult.KeyValidationStatus.Invalid);
                else
                    // Key had been re-activated, and user thereby qualified to use Professional edition
                    return new KeyValidationResult(offlineResult, offlineResult.Edition,
                        KeyValidationResult.KeyValidationStatus.Ok);

            }

            // Normal validation, and connection not neccessary. Return online or offline settings.
            return offlineResult;
        }

        /// <summary>
        /// A watermarked key is Developer straight away. Otherwise the key must pass GetIsValid,
        /// must not be disabled and must carry the expected product code. If it does, TypeCode
        /// "ICF" gives Advanced and "PICF" gives Professional. Every other key, including one that
        /// fails these checks, stays Basic.
        /// </summary>
        private static EditionEnum GetEditionOffline(LicenseKey key)
        {
            string watermark = GetWatermark(key);
            EditionEnum edition = EditionEnum.Basic;
            
            if (watermark.Length > 0)
                edition = EditionEnum.Developer;
            else
                if (key.GetIsValid() && !IsDisabled(key) && key.ProductCode == "3DM")
                    if (key.TypeCode == "ICF")
                        edition = EditionEnum.Advanced;
                    else if (key.TypeCode == "PICF")
                        edition = EditionEnum.Professional;

            return edition;
        }

        private static bool IsDisabled(LicenseKey key)
        {
            return m_DisabledKeys.Contains(key.GetSha512Base64Hash());
        }

        /// <summary>
        /// A null key gives an empty lookup string instead of a NullReferenceException.
        /// </summary>
        private static string GetWatermark(LicenseKey key)
        {
            string sha = key != null ? key.GetSha512Base64Hash() : "";
            string watermark = "";
            // On a miss, TryGetValue sets watermark to null, which is why an explicit "" is
            // returned. That keeps watermark.Length in GetEditionOffline from throwing.
            bool found = m_Watermarks.TryGetValue(sha, out watermark);
            if (!found)
                return "";
            return watermark;
        }
    }
}
