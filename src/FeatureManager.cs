/*
 * Keeps one process-wide licence state, a KeyValidationResult whose edition decides which features
 * are unlocked. Keys come from the caller, from a file in per-user isolated storage, or from a
 * per-user registry value, and KeyValidator checks each one before it replaces the current result.
 * When a result is adopted or found through the registry fallback, an upgraded result (Advanced,
 * Professional or Developer) has its key written to isolated storage, and any other result empties
 * that file and deletes the registry value. The class also creates and caches a per-install GUID
 * and can force an edition over the validated one.
 */
using System;
using System.Globalization;
using Microsoft.Win32;
using System.IO.IsolatedStorage;
using System.IO;
using System.Text;
using System.Diagnostics.CodeAnalysis;


namespace UICore.Code
{

    //C# internally references 3dmark_tnmd_product_key.dat
    public class FeatureManager
    {
        private const string m_ProductKeyFile = "3dmark_tnmd_product_key.dat";
        private const string m_InstallIdFile = "3dmark_tnmd_install_id.dat";

        /// <summary>
        /// Shared instance created by the first getInstance call; the constructor is private, so
        /// getInstance is the only way to obtain one.
        /// </summary>
        private static FeatureManager instance;
        /// <summary>
        /// Set only by ForceEdition and cleared only by UnregisterLicenseKey; activation and
        /// stored-key checks leave it as it is.
        /// </summary>
        private bool isEditionForced = false;

        public static FeatureManager getInstance()
        {
            if (instance == null)
            {
                instance = new FeatureManager();
            }
            return instance;
        }

		
        private readonly KeyValidator validator = new KeyValidator();
        /// <summary>
        /// Current licence state read by every edition query; the activation, check, reset and
        /// force methods replace it whole rather than changing it.
        /// </summary>
        private KeyValidationResult keyValidationResult = new KeyValidationResult();
        /// <summary>
        /// An empty string marks the id as not yet loaded; InstallId fills it and returns it
        /// directly on later calls.
        /// </summary>
        private string m_InstallId = "";
        private FeatureManager()
        {
            
        }

        /// <summary>
        /// Besides gating features, this test decides whether a newly adopted result is saved or
        /// both stored copies are wiped.
        /// </summary>
        public bool IsLicenseUpgraded
        {
            get
            {
                EditionEnum currentEdition = keyValidationResult.Edition;
                return (currentEdition == EditionEnum.Advanced) ||
                       (currentEdition == EditionEnum.Professional) ||
                       (currentEdition == EditionEnum.Developer);
            }
        }

        /// <summary>
        /// Narrower than IsLicenseUpgraded: Advanced counts as upgraded but does not grant
        /// command-line use.
        /// </summary>
        public bool IsCommandLineUsageGranted
        {
            get
            {
                EditionEnum currentEdition = keyValidationResult.Edition;
                return (currentEdition == EditionEnum.Professional) ||
                       (currentEdition == EditionEnum.Developer);
            }
        }

        /// <summary>
        /// Returns the validation result without adopting it or touching storage, so the caller can
        /// inspect it before handing it to SetKeyActivationResult.
        /// </summary>
        public KeyValidationResult ActivateKeyButDontSave(string rawKey)
        {
            return validator.ValidateKey(rawKey,false);
        }

        /// <summary>
        /// The result is assigned first so that IsLicenseUpgraded and LicenseKeyString read the new
        /// state; an upgraded result saves its valid key string, anything else clears both stored
        /// copies.
        /// </summary>
        public void SetKeyActivationResult(KeyValidationResult keyActivationResult)
        {
            keyValidationResult = keyActivationResult;
            if (IsLicenseUpgraded)
            {
                SaveKey(LicenseKeyString);
            }
            else
            {
                ClearSavedKeys();
            }
        }

        /// <summary>
        /// Equivalent to ActivateKeyButDontSave followed by SetKeyActivationResult.
        /// </summary>
        public void ActivateOffline(string rawKey)
        {
            KeyValidationResult result = validator.ValidateKey(rawKey, false);
            SetKeyActivationResult(result);
        }

        /// <summary>
        /// Tries the isolated-storage key first and stops there, without rewriting storage, if it
        /// gives an upgraded edition. Otherwise the registry value is validated; an upgraded
        /// registry key is copied into isolated storage, and if neither source upgrades,
        /// ClearSavedKeys wipes both.
        /// </summary>
        public void CheckStoredKey()
        {
            resetKeyValidationState();
            string storedKey = LoadKey();
            keyValidationResult = validator.ValidateKey(storedKey,false);

            if (IsLicenseUpgraded)
            {
                return;
            }

            //else
            storedKey = readKeyFromRegistry();
            keyValidationResult = ActivateKeyButDontSave(storedKey);
            if (IsLicenseUpgraded)
            {
                // This stores the raw registry string, whereas SetKeyActivationResult stores
                // LicenseKeyString.
                SaveKey(storedKey);
            }
            else
            {
                ClearSavedKeys();
            }
        }

        /// <summary>
        /// Also drops any forced edition, leaving a fresh default result and no stored key in
        /// either place.
        /// </summary>
        public void UnregisterLicenseKey()
        {
            isEditionForced = false;
            resetKeyValidationState();
            ClearSavedKeys();
    }

        private void resetKeyValidationState()
        {
            keyValidationResult = new KeyValidationResult();
        }

        /// <summary>
        /// The key file is emptied rather than deleted, so a later LoadKey reads an empty string;
        /// the registry helper deletes the value and its returned message is discarded here.
        /// </summary>
        public void ClearSavedKeys()
        {
            SaveKey("");
            saveKeyToRegistry("");
        }

        public LicenseKey LicenseKey
        {
            get
            {
                return keyValidationResult.LicenseKey;
            }
        }

        /// <summary>
        /// Reads at most 128 bytes as ASCII; any failure, including a missing file, yields an empty
        /// string.
        /// </summary>
        private string LoadKey()
        {
            try
            {
                IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForAssembly();
                IsolatedStorageFileStream isoStream = new IsolatedStorageFileStream(FeatureManager.m_ProductKeyFile, FileMode.Open, isoStore);

                byte[] bytes = new byte[128];
                int count = isoStream.Read(bytes, 0, bytes.Length);

                isoStream.Close();
                isoStore.Close();
                string key = System.Text.Encoding.ASCII.GetString(bytes, 0, count);
                return key;
            }
            catch(Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// OpenOrCreate followed by SetLength(0) replaces any previous content; unlike LoadKey,
        /// exceptions here reach the caller.
        /// </summary>
        private void SaveKey(string key)
        {
            IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForAssembly();
            IsolatedStorageFileStream isoStream = new IsolatedStorageFileStream(FeatureManager.m_ProductKeyFile, System.IO.FileMode.OpenOrCreate, isoStore);

            isoStream.SetLength(0);
            byte[] bytes = System.Text.Encoding.ASCII.GetBytes(key);
            isoStream.Write(bytes, 0, bytes.Length);
            isoStream.Close();
            isoStore.Close();
        }

        public EditionEnum GetEdition()
        {
            return keyValidationResult.Edition;
        }

        /// <summary>
        /// Returns the enum member's name, for example Professional for EditionEnum.Professional.
        /// </summary>
        public static string GetEditionName(EditionEnum editionEnum)
        {
            return Enum.GetName(typeof(EditionEnum), editionEnum);
        }

        public string GetEditionName()
        {
            return GetEditionName(keyValidationResult.Edition);
        }

        public string GetEditionNameLowerCase()
        {
            // The invariant culture keeps the lower-casing independent of the user's locale.
            return GetEditionName(keyValidationResult.Edition).ToLower(CultureInfo.InvariantCulture);
        }

        public bool IsEditionBasic
        {
            get { return GetEdition() == EditionEnum.Basic; }
        }


        /// <summary>
        /// Empty when the result carries no LicenseKey object.
        /// </summary>
        public string LicenseKeyString
        {
            get
            {
                if (keyValidationResult.LicenseKey == null)
                {
                    return "";
                }
                else
                {
                    return keyValidationResult.LicenseKey.GetValidKeyString();
                }
            }
        }

        public int GetEditionInt()
        {
            return (int)keyValidationResult.Edition;
        }

        /// <summary>
        /// Uses the domain store, while the key file uses the assembly store. The first run
        /// generates a GUID string and writes it with CreateNew; later runs read back up to 128
        /// ASCII bytes.
        /// </summary>
        public string InstallId()
        {
            if (m_InstallId != "")
            {
                return m_InstallId;
            }

            IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForDomain();
            // GetFileNames takes a search pattern, so the loop confirms an exact name match before
            // the file is opened.
            String[] fileNames = isoStore.GetFileNames(m_InstallIdFile);
            bool alreadyExits = false;
            foreach (String file in fileNames)
            {
                if (file == m_InstallIdFile)
                {
                    alreadyExits = true;
                    break;
                }
            }

            if (alreadyExits)
            {
                IsolatedStorageFileStream isoStream = new IsolatedStorageFileStream(m_InstallIdFile, FileMode.Open, isoStore);
                byte[] bytes = new byte[128];
                int count = isoStream.Read(bytes, 0, bytes.Length);
                isoStream.Close();
                m_InstallId = System.Text.Encoding.ASCII.GetString(bytes, 0, count);

            }
            else
            {
                m_InstallId = Guid.NewGuid().ToString();
                IsolatedStorageFileStream isoStream = new IsolatedStorageFileStream(m_InstallIdFile, FileMode.CreateNew, isoStore);
                byte[] bytes = System.Text.Encoding.ASCII.GetBytes(m_InstallId);
                isoStream.Write(bytes, 0, bytes.Length);
                isoStream.Close();
            }
            isoStore.Close();

            return m_InstallId;
        }

        /// <summary>
        /// A missing subkey or value raises an exception that is caught, giving an empty string.
        /// </summary>
        private static string readKeyFromRegistry()
        {
            string key = "";
            try
            {
                RegistryKey hklm = Registry.CurrentUser;
                RegistryKey masterStub = hklm.OpenSubKey("Software\\Minotec\\3DMark\\");
                key = masterStub.GetValue("KeyCode").ToString();
            }
            catch(Exception)
            {
                key = "";
            }
            return key;
        }

        /// <summary>
        /// Opens the subkey writable and deletes the value; returns the exception message on
        /// failure and an empty string on success.
        /// </summary>
        private static string saveKeyToRegistry(string key)
        {
            try
            {
                RegistryKey hklm = Registry.CurrentUser;
                RegistryKey masterStub = hklm.OpenSubKey("Software\\Minotec\\3DMark\\", true);
                masterStub.DeleteValue("KeyCode");
            }
            catch (Exception e)
            {
                return e.Message;
            }
            return "";
        }

        /// <summary>
        /// Builds a new result from the current one with the given edition and an Ok status, so
        /// every edition query reports it; storage is not touched.
        /// </summary>
        public void ForceEdition(EditionEnum edition)
        {
            isEditionForced = true;
            keyValidationResult = new KeyValidationResult(keyValidationResult, edition, KeyValidationResult.KeyValidationStatus.Ok);
        }

        public bool IsEditionForced
        {
            get { return isEditionForced; }
        }
    }
}
