/*
 * Holds the immutable outcome of checking a license key: the key, the edition it unlocks, a
 * watermark string and a status. The constructors cover the unchecked default, a result with Basic
 * edition and an empty watermark, a full result, and a result built from an earlier one whose key
 * and watermark it keeps while replacing edition and status.
 */
using System;

namespace UICore.Code
{
    public sealed class KeyValidationResult
    {
        private readonly LicenseKey key;
        private readonly EditionEnum edition;
        private readonly String watermark;
        private readonly KeyValidationStatus keyValidationStatus;

        /// <summary>
        /// In the declared order NotDone has the value 0, so a default-initialized status reads as
        /// NotDone.
        /// </summary>
        public enum KeyValidationStatus
        {
            NotDone,
            Ok,
            Invalid,
            NoOnlineConnectionButRequired
        }

        public KeyValidationResult(LicenseKey key, EditionEnum edition, String watermark, KeyValidationStatus keyValidationStatus)
        {
            this.key = key;
            this.watermark = watermark;
            this.edition = edition;
            this.keyValidationStatus = keyValidationStatus;
        }

        /// <summary>
        /// Reads offlineResult's fields directly, so a null argument throws NullReferenceException.
        /// </summary>
        public KeyValidationResult(KeyValidationResult offlineResult, EditionEnum edition, KeyValidationStatus keyValidationStatus)
        {
            key = offlineResult.key;
            watermark = offlineResult.watermark;
            this.edition = edition;
            this.keyValidationStatus = keyValidationStatus;
        }

        /// <summary>
        /// Default state: no key, Basic edition, empty watermark and status NotDone, so IsOk is
        /// false.
        /// </summary>
        public KeyValidationResult() 
        {
            key = null;
            edition = EditionEnum.Basic;
            this.watermark = "";
            keyValidationStatus = KeyValidationStatus.NotDone;
        }

        public KeyValidationResult(LicenseKey key, KeyValidationStatus keyValidationStatus)
        {
            this.key = key;
            this.edition = EditionEnum.Basic;
            this.watermark = "";
            this.keyValidationStatus = keyValidationStatus;
        }

        /// <summary>
        /// Only Ok counts; NotDone, Invalid and NoOnlineConnectionButRequired all give false.
        /// </summary>
        public bool IsOk
        {
            get
            {
                return keyValidationStatus == KeyValidationStatus.Ok;
            }
        }

        public bool IsNoOnlineConnectionButRequired
        {
            get
            {
                return keyValidationStatus == KeyValidationStatus.NoOnlineConnectionButRequired;
            }
        }

        public KeyValidationStatus Status
        {
            get { return keyValidationStatus;  }
        }

        public LicenseKey LicenseKey
        {
            get { return key; }
        }

        public EditionEnum Edition
        {
            get { return edition; }
        }

        public String Watermark
        {
            get { return watermark; }
        }
    }
}
