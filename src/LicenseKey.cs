/*
 * Parses, formats and checksums license keys of the form PRODUCT-TYPE-AAAAA-BBBBB-CCCCC-DDDDD,
 * where the four five-character groups hold 20 base-29 characters: 14 encode a 64-bit id and 6
 * carry a checksum. ValueOf normalises and decodes the text into an immutable key that keeps the
 * checksum it was given. GetIsValid and GetValidKeyString recompute the checksum from the secret,
 * product code, type code and id, then compare it or substitute it.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Text.RegularExpressions;

namespace UICore.Code
{
    public sealed class LicenseKey
    {
        public static readonly int idByteCount = 8;
        public static readonly int idCharacterCount = 14;
        public static readonly int checksumBytes = 4;
        /// <summary>
        /// The checksum starts as 4 hash bytes masked to 29 bits, which fit in 6 base-29 characters
        /// because 29^6 = 594,823,321 exceeds 2^29 = 536,870,912.
        /// </summary>
        public static readonly int checksumBits = 29;
        public static readonly int checksumCharacterCount = 6;
        private readonly string productCode = "3DM"; //3DM vs 3DMMOBILE
        private readonly string typeCode = "DEV"; // development key
        private readonly string checksumSecret = "CHECKSUM_SECRET_PLACEHOLDER";

        private static readonly string prefixPartRegex = "[A-Z0-9]{1,5}";
        private static readonly string dataPartRegex = "[" + Base29EncodedData.alphabet + "]{5}";
        private static readonly Regex whiteSpacePattern = new Regex(@"\s+");
        /// <summary>
        /// The pattern allows no whitespace, which is why ValueOf strips it before matching.
        /// </summary>
        private static readonly Regex licenseKeyPattern = new Regex("^(" + prefixPartRegex + ")-(" + prefixPartRegex + ")-(" + dataPartRegex + ")-(" + dataPartRegex + ")-(" + dataPartRegex + ")-(" + dataPartRegex + ")$");

        private readonly long id;
        private readonly string providedChecksum;

        public static LicenseKey ValueOf(string input) {
            // Stripping whitespace and uppercasing first lets spaced or lowercase input match the
            // same pattern.
            input = whiteSpacePattern.Replace(input, "");
            input = input.ToUpper();
            Match match = licenseKeyPattern.Match(input);
            if (!match.Success) {
                throw new ArgumentException("Input does not look like license key: " + input);
            }
            String firstPart = match.Groups[3].Value + match.Groups[4].Value + match.Groups[5].Value + match.Groups[6].Value;
            String idPart = firstPart.Substring(0, 14);
            String productCode = match.Groups[1].Value;
            String typeCode = match.Groups[2].Value;
            String checksumPart = firstPart.Substring(14, 6);
            Base29EncodedData encodedData = Base29EncodedData.valueOfEncoded(idPart, idByteCount);
            // Decoding to exactly 8 bytes throws when the 14 characters encode a value above 64
            // bits. The bytes are read big-endian, so a top bit that is set yields a negative id.
            long id = bytesToLong(encodedData.Data);

            return new LicenseKey(id, productCode, typeCode, checksumPart);
        }

        private LicenseKey(long id, string productCode, string typeCode, string encodedChecksum)
        {
            if (checksumSecret.Length == 0)
                throw new ArgumentException();
            this.id = id;
            this.productCode = productCode;
            this.typeCode = typeCode;
            this.providedChecksum = encodedChecksum;
        }

        public string GetKeyString()
        {
            string checksum;
            // A non-empty provided checksum is echoed back unchanged, right or wrong; only an
            // empty one leads to a fresh computation.
            if (providedChecksum.Length == 0)
            {
                checksum = computeChecksum();
            }
            else
            {
                checksum = providedChecksum;
            }

            return getPartWithoutChecksum() + getChecksumPart(checksum);
        }

        public string GetValidKeyString()
        {
            string checksum = computeChecksum();
            return getPartWithoutChecksum() + getChecksumPart(checksum);
        }
        public string TypeCode
        {
            get
            {
                return typeCode;
            }
        }

        public string ProductCode
        {
            get
            {
                return productCode;
            }
        }

        public long Id
        {
            get
            {
                return id;
            }
        }

        public bool GetIsValid()
        {
            // An empty provided checksum counts as valid; otherwise the recomputed checksum must
            // match exactly, which works for typed keys because ValueOf uppercases the input.
            if (providedChecksum.Length == 0)
            {
                return true;
            }
            string validChecksum = computeChecksum();
            return validChecksum.Equals(providedChecksum);
        }

        private string getChecksumPart(string checksum)
        {
            // Splits the six characters into 1 + 5, so the fourth group of the key holds the id's
            // last four characters plus the first checksum character: "XXXXX-XXXXX-XXXX" +
            // "A-BCDEF" gives "XXXXX-XXXXX-XXXXA-BCDEF".
            return checksum.Substring(0, 1) + "-" + checksum.Substring(1, 5);
        }

        private string getPartWithoutChecksum()
        {
            // An 8-byte id encodes to 14 characters, which the 5, 5 and 4 substrings below depend
            // on.
            Base29EncodedData encodedData = Base29EncodedData.valueOf(longToBytes(this.Id));
            // XXXXX-XXXXX-XXXX
            string idPart = encodedData.Encoded;
            string inputString = this.ProductCode + "-" + this.TypeCode + "-" + idPart.Substring(0, 5) + "-" + idPart.Substring(5, 5) + "-" + idPart.Substring(10, 4);
        
            return inputString;
        }

        private string computeChecksum()
        {
            string inputString = checksumSecret + "-" + getPartWithoutChecksum();

            byte[] hash = HashStringToBytes(inputString, checksumBytes);

            // masking first byte to constrain total bits
            int partial = checksumBits%8;
            // With 29 bits, partial is 5, and the mask 0xFF >> 3 = 0x1F keeps the low five bits of
            // the first byte, leaving 5 + 24 = 29 bits.
            if (partial != 0)
            {
                // must be 1 to 7
                hash[0] &= (byte) (0xFF >> (8 - (checksumBits%8)));
            }
            Base29EncodedData encodedHash = Base29EncodedData.valueOf(hash);
            string encodedChecksum = encodedHash.Encoded;
            // Four bytes encode to 7 characters, but a 29-bit value is below 29^6, so the first
            // character is always the alphabet's first character and dropping it leaves 6 without
            // losing information.
            if (partial != 0)
            {
                // decoding removed first character of encoded checksum, because
                // only few bits of the full character is needed
                encodedChecksum = encodedChecksum.Substring(1);
            }

            return encodedChecksum;
        }

        public static byte[] HashStringToBytes(string secret, int bytesRequired)
        {
            SHA512 sha = SHA512.Create(); // warning: new instance is needed every time
            byte[] output = new byte[bytesRequired];
            byte[] hashed = HashStringToBytes(secret);
            // Takes the first bytesRequired bytes of the 64-byte SHA-512 digest; asking for more
            // than 64 makes Array.Copy throw.
            Array.Copy(hashed, 0, output, 0, bytesRequired);
           
            return output;
        }

        public static byte[] HashStringToBytes(string secret)
        {
            SHA512 sha = SHA512.Create(); // warning: new instance is needed every time
            // ASCII encoding turns characters outside ASCII into '?', so such characters all hash
            // alike.
            Encoding utf8 = Encoding.ASCII;
            byte[] bytes = utf8.GetBytes(secret.ToCharArray());
            sha.TransformFinalBlock(bytes, 0, bytes.Length);
            return sha.Hash;
        }

        private static byte[] longToBytes(long value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }
            return bytes;
        }

        private static long bytesToLong(byte[] bytes)
        {
            // Reverses the caller's array in place on little-endian machines; ValueOf passes a
            // copy from Base29EncodedData.Data, so no stored data changes.
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }
            long value = BitConverter.ToInt64(bytes, 0);
            return value;
        }

        public string Text()
        {
            return "LicenseKey [id=" + id + ", productCode=" + productCode + ", typeCode=" + typeCode + "]";
        }

        public string GetSha512Base64Hash()
        {
            string keyString = GetKeyString();
            // Hashes the key text as GetKeyString returns it, checksum included, and
            // Base64-encodes the 64 digest bytes into 88 characters.
            byte[] sha512HashBytes = HashStringToBytes(keyString);
            string result = Convert.ToBase64String(sha512HashBytes);
            result = whiteSpacePattern.Replace(result, "");
            return result;
        }
    }
}
