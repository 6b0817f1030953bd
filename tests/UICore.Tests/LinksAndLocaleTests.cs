/*
 * Checks how UriUtility builds support addresses from an error or a help topic and the current
 * locale, and how the LocaleHolder singleton maps installer language ids and culture names to
 * supported cultures. Tests that change CurrentLocale restore en-US in finally, because other
 * tests expect en_US.
 */
using System;
using System.Globalization;
using UICore.Code;
using UICore.Code.Error;
using Xunit;

namespace UICore.Tests
{
    [Collection("UICore")]
    public class LinksAndLocaleTests
    {
        [Fact]
        public void SupportAddressesCarryTopicCodeAndLocale()
        {
            var error = new GeneralError(this, MessageCodeEnum.result_load_failed, "s", "d");
            // The address carries the error's topic and message code as path segments and the
            // locale, in underscore form, as a query value.
            Assert.Equal("http://www.benchmark-vendor.example/support/benchmark/General/result_load_failed?locale=en_US",
                UriUtility.GetSupportUri(error).ToString());
            var ownUri = new Uri("http://www.results.example/help/1");
            var online = new OnlineValidationError(this, MessageCodeEnum.connection_to_3dmark_com_failed, "s", "d", ownUri, new OnlineInstructions());
            // An online validation error that has its own address gets that same Uri instance
            // back.
            Assert.Same(ownUri, UriUtility.GetSupportUri(online));

            LocaleHolder.Instance.CurrentLocale = new CultureInfo("de-DE");
            try
            {
                Assert.Equal("http://www.benchmark-vendor.example/support/benchmark/HelpTab?locale=de_DE",
                    UriUtility.GetSupportUri(HelpTopic.HelpTab).ToString());
                Assert.Equal("http://www.benchmark-vendor.example/support/benchmark/WorkloadError/E42?locale=de_DE",
                    UriUtility.GetSupportUri(HelpTopic.WorkloadError, "E42").ToString());
            }
            finally
            {
                LocaleHolder.Instance.CurrentLocale = new CultureInfo("en-US");
            }
        }

        [Fact]
        public void InstallerLanguageIdsMapToSupportedCultures()
        {
            // The full id and its low byte alone map to the same culture; ids with no supported
            // culture, including a negative one, give null rather than an exception.
            Assert.Equal("de-DE", LocaleHolder.GetCultureInfoByInstallShieldLanguageId(0x0407).Name);
            Assert.Equal("de-DE", LocaleHolder.GetCultureInfoByInstallShieldLanguageId(0x07).Name);
            Assert.Equal("zh-CN", LocaleHolder.GetCultureInfoByInstallShieldLanguageId(0x0804).Name);
            Assert.Equal("en-US", LocaleHolder.GetCultureInfoByInstallShieldLanguageId(0x09).Name);
            Assert.Null(LocaleHolder.GetCultureInfoByInstallShieldLanguageId(0x040c));
            Assert.Null(LocaleHolder.GetCultureInfoByInstallShieldLanguageId(-1));
            // Name lookups return null for a culture outside the four supported ones.
            Assert.Null(LocaleHolder.GetCultureInfoIfSupportedLocale("fr-FR"));
            Assert.Equal("zh-TW", LocaleHolder.GetCultureInfoIfSupportedLocale("zh-TW").Name);
            Assert.Equal(4, LocaleHolder.Instance.SupportedLocaleNames.Count);
        }

        [Fact]
        public void TheCurrentLocalesFormsFollowIt()
        {
            LocaleHolder.Instance.CurrentLocale = new CultureInfo("zh-CN");
            try
            {
                // One culture gives three forms: the hyphenated name, the underscore form, and
                // that form prefixed with locale= for use in addresses.
                Assert.Equal("zh-CN", LocaleHolder.Instance.CurrentLocaleName);
                Assert.Equal("zh_CN", LocaleHolder.Instance.CurrentLocaleNameInStandardFormat);
                Assert.Equal("locale=zh_CN", LocaleHolder.Instance.CurrentLocaleUriAttribute);
            }
            finally
            {
                LocaleHolder.Instance.CurrentLocale = new CultureInfo("en-US");
            }
            Assert.Equal("en_US", LocaleHolder.Instance.CurrentLocaleNameInStandardFormat);
        }
    }
}
