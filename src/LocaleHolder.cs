/*
 * Keeps the application's current culture in one shared instance, starting at en-US, and maps
 * installer language ids and locale names onto a fixed table of four supported cultures. Lookups
 * outside the table return null, and the list-returning members build new objects on each call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UICore.Code
{
    public class LocaleHolder
    {
        private static readonly LocaleHolder instance = new LocaleHolder();

        private static readonly Dictionary<string, string> m_supportedLocales = new Dictionary<string, string>()
        { 
            {            "en-US", "English" },
            { "zh-TW", "Traditional Chinese 漢語" }, 
            { "zh-CN", "Simplified Chinese 汉语" },
            { "de-DE", "German — Deutsch" }, 
        };

        private CultureInfo currentLocale = new CultureInfo("en-US");

        private LocaleHolder() {}

        public static LocaleHolder Instance
        {
            get { return instance; }
        }

        public static CultureInfo GetCultureInfoByInstallShieldLanguageId(int installerLangId)
        {
            if (installerLangId >= 0)
            {
                foreach (string locale in m_supportedLocales.Keys)
                {
                    CultureInfo cultureInfo = new CultureInfo(locale);
                    // Matches either the full LCID or its low 8 bits: en-US is 1033 or 9 and de-DE
                    // is 1031 or 7. zh-TW (1028) and zh-CN (2052) both match 4, which returns
                    // whichever of the two the dictionary enumerates first.
                    if (cultureInfo.LCID == installerLangId 
                        || (cultureInfo.LCID & 255) == installerLangId)
                    {
                        return cultureInfo;
                    }
                }
            }
            return null;
        }

        public static CultureInfo GetCultureInfoIfSupportedLocale(string locale)
        {
            // The key lookup is case-sensitive, so "en-us" returns null.
            if (m_supportedLocales.ContainsKey(locale))
                return new CultureInfo(locale);
            return null;
        }

        public CultureInfo CurrentLocale
        {
            get { return currentLocale;  }
            set { currentLocale = value;  }
        }

        public string CurrentLocaleName
        {
            get { return currentLocale.Name; }
        }

        public string CurrentLocaleNameInStandardFormat
        {
            get
            {
                // For example zh-TW becomes zh_TW, and CurrentLocaleUriAttribute then gives
                // "locale=zh_TW".
                return currentLocale.Name.Replace('-', '_');
            }
        }

        public IList<String> SupportedLocaleNames
        {
            // A fresh list is built on each call, so callers can change it without affecting the
            // supported table.
            get { return new List<string>( m_supportedLocales.Keys ); }
        }

        public List<CultureInfo> GetSupportedLocales()
        {
            List<CultureInfo> cultures = new List<CultureInfo>();
            foreach (string locale in m_supportedLocales.Keys)
            {
                cultures.Add(new CultureInfo(locale));
            }
            return cultures;
        }

        public string CurrentLocaleUriAttribute
        {
            get { return "locale=" + CurrentLocaleNameInStandardFormat; }
        }
    }
}
