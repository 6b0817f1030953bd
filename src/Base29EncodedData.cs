/*
 * Converts byte arrays to and from fixed-length text over a 29-character alphabet by reading the
 * bytes as one big-endian unsigned number and writing that number in base 29. The factories run
 * encode or decode once and keep both forms together in an immutable pair. Lengths come from the
 * bits each character carries, log2(29) ≈ 4.858, so 8 bytes need 14 characters and 4 bytes need 7.
 */
using System;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace UICore.Code
{
    sealed class Base29EncodedData
    {
        public static readonly String alphabet = "2345679ACDEFHJKLMNPQRSTUVWXYZ";
        public static readonly int alphabetSize = alphabet.Length;
        private static readonly double bitsPerAlphabet = Math.Log(alphabetSize)/Math.Log(2);
        private static readonly int byteBits = 8; // bits in byte
        private static readonly BigInteger bigIntegerAlphabetSize = new BigInteger(alphabetSize);

        public static Base29EncodedData valueOf(byte[] data)
        {
            String encoded = encode(data);
            Base29EncodedData base29data = new Base29EncodedData(data, encoded);
            return base29data;
        }

        /// <summary>
        /// A positive expectedBytes fixes the output length and must not exceed what the string can
        /// hold; zero or less lets the string length decide the byte count.
        /// </summary>
        public static Base29EncodedData valueOfEncoded(string encoded, int expectedBytes)
        {
            byte[] data = decode(encoded, expectedBytes);
            Base29EncodedData base29data = new Base29EncodedData(data, encoded);
            return base29data;
        }

        private static string encode(byte[] data)
        {
            BigInteger number = bytesToBigInteger(data);
            int outputBytes = computeEncodedByteCount(data.Length);

            char[] encoded = new char[outputBytes];

            // Fills characters from the right with successive remainders, and positions left after
            // the number runs out get the first alphabet character. Rounding the length up makes
            // 29 to that power at least 2 to the input's bit count, so no part of the value is cut
            // off.
            for (int i = (outputBytes-1); i >= 0; i--) {
                BigInteger remainder;
                number = BigInteger.DivRem(number, bigIntegerAlphabetSize, out remainder);
                encoded[i] = alphabet[(byte) remainder];
            }
            return new String(encoded);
        }

        private static byte[] decode(string encoded, int expectedBytes)
        {
            int outputBytes = computeDecodedByteCount(encoded.Length);
            int returnedBytes;
            if (expectedBytes > 0)
            {
                // Example: 14 characters give ceil(14 × 4.858 / 8) = 9 bytes, so 8 expected bytes
                // pass and 10 throw.
                if (outputBytes < expectedBytes)
                {
                    throw new ArgumentException("Message of given length can't produce expected number of bytes");
                }
                returnedBytes = expectedBytes;
            }
            else
            {
                returnedBytes = outputBytes;
            }
            BigInteger number = 0;
            BigInteger power = 1;
            // Accumulates from the rightmost character, multiplying the place value by 29 at each
            // step; any character outside the alphabet, lowercase letters included, throws.
            for (int i = encoded.Length - 1; i >= 0; i--)
            {
                int alphabetIndex = alphabet.IndexOf(encoded[i]);
                if (alphabetIndex == -1)
                {
                    throw new ArgumentException("Not in alphabet");
                }
                number += power * (new BigInteger(alphabetIndex));
                power *= bigIntegerAlphabetSize;
            }
            // A 14-character string can hold values up to 29^14, which is more than 2^64, so with
            // 8 expected bytes a larger value throws in bigIntegerToBytes.
            byte[] output = bigIntegerToBytes(number, returnedBytes);
            return output;
        }

        private static int computeEncodedByteCount(int byteCount)
        {
            double foo = byteCount * byteBits / bitsPerAlphabet;
            double foo1 = Math.Ceiling(foo);
            int encodedCount = (int) foo1;
            return encodedCount;
        }

        private static int computeDecodedByteCount(int byteCount)
        {
            double foo = byteCount * bitsPerAlphabet / byteBits;
            int encodedCount = (int) Math.Ceiling(foo);
            return encodedCount;
        }

        private readonly byte[] data;
        private readonly string encoded;

        private Base29EncodedData(byte[] data, string encoded)
        {
            this.data = data;
            this.encoded = encoded;
        }

        public int ByteCount
        {
            get { return data.Length; }
        }

        public int EncodedByteCount
        {
            get { return encoded.Length; }
        }

        public byte[] Data
        {
            // Returns a copy, so callers that reverse the array, as LicenseKey.bytesToLong does,
            // leave the stored bytes intact.
            get { return (byte[]) data.Clone(); }
        }

        public string Encoded
        {
            get { return encoded; }
        }

        /// <summary>
        /// The extra zero byte becomes the high byte once the array is reversed into the
        /// little-endian layout BigInteger expects. This keeps the value non-negative when the
        /// first input byte is 0x80 or above.
        /// </summary>
        static BigInteger bytesToBigInteger(byte[] data)
        {
            byte[] data2 = new byte[data.Length + 1]; // zeros to the end
            data.CopyTo(data2, 1);
            Array.Reverse(data2);
            return new BigInteger(data2);
        }

        static byte[] bigIntegerToBytes(BigInteger input, int size)
        {
            byte[] output = input.ToByteArray();
            Array.Reverse(output);
            byte[] output2 = new byte[size];
            // ToByteArray adds a zero sign byte when the top bit of the high byte is set, so a
            // full 8-byte value arrives as 9 bytes and that leading zero is dropped here.
            if (output.Length-1 == size && output[0] == 0)
            {
                Array.Copy(output,1,output2,0,size);
            }
            else if (output.Length > size) 
            {
                throw new ArgumentException("Parameter input wont fit in size bytes");
            }
            else
            {
                // Shorter results are right-aligned after zero padding; for size 8 the value 0
                // arrives as one zero byte and becomes eight zero bytes.
                int outputIndex = size - output.Length;
                Array.Copy(output, 0, output2, outputIndex, output.Length);
            }
            return output2;
        }
    }
}
