using System;
using System.Security.Cryptography;
using System.Collections;
using Asn1Codec;

namespace Asn1Codec
{
    /// <summary>
    /// Mask generator: it hashes the seed followed by a 4-byte big-endian counter, starting at 0,
    /// and joins the digests until the requested length is reached.
    /// </summary>
    internal sealed partial class HashSeedDeriver : MaskGeneratorBase
    {
        private string _hashName;

        public HashSeedDeriver()
        {
            this._hashName = "SHA1";
        }

        public string GetAlgorithmName()
        {
            return this._hashName;
        }

        public void SetAlgorithmName(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            this._hashName = value;
        }

        public string AlgorithmName {
            get
            {
                return this.GetAlgorithmName();
            }
            set
            {
                this.SetAlgorithmName(value);
            }
        }

        /// <summary>
        /// transform seed data
        /// </summary>
        /// <param name="rgbSeed"></param>
        /// <param name="readValues"></param>
        /// <returns></returns>
        public override byte[] DeriveBytesFromSeed(byte[] rgbSeed, int readValues)
        {
            byte[] uPing;
            HashAlgorithm hashAlgorithm;
            byte[] n_records_as_bytes;
            int num_tasks_and_logons;
            int num_tasks_and_logons2;
            byte[] buffer_of_length_20;
            byte[] buffer_of_length_20_transformed;
            int intimity_copy;

            /* check if all the required components are there */
            if (rgbSeed == null)
            {
                throw new ArgumentNullException("rgbSeed");
            }
            if (readValues < 0)
            {
                // A zero count is accepted and returns an empty array without hashing.
                throw new ArgumentOutOfRangeException("Argument cannot be neagtive (cbReturn).");
            }
            uPing = new byte[readValues];
            hashAlgorithm = CryptoHelper3.CreateHashAlgorithm(this._hashName);

            /* 4-byte big-endian counter */
            n_records_as_bytes = new byte[4];
            // Digest size in bytes; each counter value yields this many output bytes.
            intimity_copy = CryptoHelper3.GetHashSize(hashAlgorithm) / 8;
            num_tasks_and_logons = 0;  //completed work units
            num_tasks_and_logons2 = 0;  // number of bytes streamed

            while (num_tasks_and_logons2 < readValues)
            {
                /* create a 4-byte buffer using the current iteration value to uniquely identify the buffers */
                n_records_as_bytes[0] = (byte)(num_tasks_and_logons >> 24);
                n_records_as_bytes[1] = (byte)(num_tasks_and_logons >> 16);
                n_records_as_bytes[2] = (byte)(num_tasks_and_logons >> 8);
                n_records_as_bytes[3] = (byte)(num_tasks_and_logons);

                /* hash the seed followed by the counter */
                buffer_of_length_20 = new byte[rgbSeed.Length];
                CacheEntry4.TransformBlocks<HashAlgorithm>(hashAlgorithm, rgbSeed, 0, rgbSeed.Length, buffer_of_length_20, 0, '\u03a1', 978);
                MelmeTro.Formatters.nchar.TransformFinal<HashAlgorithm>(hashAlgorithm, n_records_as_bytes, 0, 4, 547, 593);
                buffer_of_length_20_transformed = CryptoHelper3.GetHashValue(hashAlgorithm);

                /* test the range to ensure we don't go past the end of the buffer 
                   and copy only the bytes that are still needed
                */
                if (intimity_copy > readValues - num_tasks_and_logons2)
                {
                    ArrayCopier.s<Array, Array>(
                            buffer_of_length_20_transformed,
                            0,
                            uPing,
                            num_tasks_and_logons2,
                            readValues - num_tasks_and_logons2,
                            '\u00d0',
                            220);
                }
                else
                {
                    ArrayCopier.s<Array, Array>(
                            buffer_of_length_20_transformed,
                            0,
                            uPing,
                            num_tasks_and_logons2,
                            intimity_copy,
                            '\u03f1',
                            1021);
                }
                // The hash is reset after each block so the next counter value starts from a fresh
                // state.
                HashDigestField.InitializeHash<HashAlgorithm>(hashAlgorithm, 592, '\u020d');
                ++num_tasks_and_logons;
                // The count may pass readValues on the last pass; that ends the loop and is never
                // used as an offset.
                num_tasks_and_logons2 += intimity_copy;
            }
            return uPing;
        }

        /// <summary>
        /// append the items of a collection to a list
        /// </summary>
        /// <typeparam name="T0"></typeparam>
        /// <typeparam name="T1"></typeparam>
        /// <param name="target">the list to extend</param>
        /// <param name="items">the items to append</param>
        /// <param name="guardValue">unused</param>
        /// <param name="guardState">unused</param>

    }
}
