/*
 * Drives the key handling of the FeatureManager singleton. ActivateKeyButDontSave parses and
 * validates a key string and returns a status, an edition and the parsed key, while
 * ActivateOffline, CheckStoredKey and UnregisterLicenseKey change the manager's own state and the
 * key stored in the current user's registry. The last test writes that registry value itself and
 * expects CheckStoredKey to remove it.
 */
using System;
using Microsoft.Win32;
using UICore.Code;
using Xunit;

namespace UICore.Tests
{
    /// <summary>
    /// Only well-formed keys with a wrong checksum are used: no valid key is ever made.
    /// </summary>
    [Collection("UICore")]
    public class LicenseTests
    {
        private const string WrongChecksumKey = "3DM-PICF-22222-22222-22222-22222";

        [Fact]
        public void KeyWithAWrongChecksumIsOkButBasic()
        {
            // The key is well formed, so the status is Ok, yet the parsed key is not valid and the
            // edition stays basic.
            KeyValidationResult result = FeatureManager.getInstance().ActivateKeyButDontSave(WrongChecksumKey);
            Assert.Equal(KeyValidationResult.KeyValidationStatus.Ok, result.Status);
            Assert.Equal(EditionEnum.Basic, result.Edition);
            Assert.Equal("", result.Watermark);
            Assert.False(result.LicenseKey.GetIsValid());
        }

        [Fact]
        public void EmptyKeyIsInvalidAndMalformedKeyThrows()
        {
            KeyValidationResult empty = FeatureManager.getInstance().ActivateKeyButDontSave("");
            Assert.Equal(KeyValidationResult.KeyValidationStatus.Invalid, empty.Status);
            Assert.Null(empty.LicenseKey);

            // Malformed input throws ArgumentException instead of returning an Invalid status: the
            // first key has only four groups, and the second differs from the key accepted in the
            // next test only by its last character.
            Assert.Throws<ArgumentException>(() => FeatureManager.getInstance().ActivateKeyButDontSave("3DM-PICF-22222-22222"));
            Assert.Throws<ArgumentException>(() => FeatureManager.getInstance().ActivateKeyButDontSave("3DM-PICF-22222-22222-22222-2222B"));
        }

        [Fact]
        public void LowerCaseAndSpacesAreNormalisedBeforeTheMatch()
        {
            // Leading and trailing whitespace, the spaces around a hyphen and lower case are all
            // removed or raised before parsing.
            LicenseKey key = FeatureManager.getInstance().ActivateKeyButDontSave(" 3dm-picf-22222 - 22222-22222-2222a\t").LicenseKey;
            Assert.Equal("3DM", key.ProductCode);
            Assert.Equal("PICF", key.TypeCode);
            Assert.Equal("3DM-PICF-22222-22222-22222-2222A", key.GetKeyString());
        }

        [Fact]
        public void WithoutARealKeyTheEditionStaysBasicAndStorageIsCleared()
        {
            FeatureManager manager = FeatureManager.getInstance();
            manager.ActivateOffline(WrongChecksumKey);
            manager.CheckStoredKey();

            Assert.Equal(EditionEnum.Basic, manager.GetEdition());
            Assert.Equal("", manager.LicenseKeyString);
            Assert.Equal("basic", manager.GetEditionNameLowerCase());
            Assert.True(manager.IsEditionBasic);
            Assert.False(manager.IsLicenseUpgraded);
            Assert.False(manager.IsCommandLineUsageGranted);

            // A key left in the registry that gives no upgrade is removed from there.
            using (RegistryKey stored = Registry.CurrentUser.CreateSubKey("Software\\Minotec\\3DMark\\"))
            {
                stored.SetValue("KeyCode", WrongChecksumKey);
            }
            manager.CheckStoredKey();
            Assert.Equal(EditionEnum.Basic, manager.GetEdition());
            // CreateSubKey above made the key, so it opens here; only the KeyCode value is gone.
            using (RegistryKey stored = Registry.CurrentUser.OpenSubKey("Software\\Minotec\\3DMark\\"))
            {
                Assert.Null(stored.GetValue("KeyCode"));
            }

            manager.UnregisterLicenseKey();
            Assert.Null(manager.LicenseKey);
            Assert.Equal("Basic", manager.GetEditionName());
        }
    }
}
