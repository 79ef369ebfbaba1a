/*
 * Derives a key of a requested byte length from a password, salt and hash name by repeated
 * hashing. One of three 64-byte diversifier patterns selects which of three distinct outputs is
 * produced. __generateKeyFromBytes repeats salt and password to whole 64-byte blocks. For each
 * output block it hashes the diversifier and that input, rehashes iterations − 1 times, and adds
 * the result plus one into every input block so the next round hashes different data. The digests
 * are concatenated and cut to keyLength.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace Asn1Codec
{
    internal sealed class KeyDeriver
    {
        /// <summary>
        /// Size of the diversifier and of each salt, password and expanded-hash block.
        /// </summary>
        private const int BlockLength = 64;
        private byte[] _secretSalt;
        private string _algName;
        private string _seedValue;

        public string GetHashName()
        {
            return this._algName;
        }

        public void SetHashName(string value)
        {
            this._algName = value;
        }

        public string GetPassword()
        {
            return this._seedValue;
        }

        public void SetPassword(string value)
        {
            this._seedValue = value;
        }

        public byte[] GetSalt()
        {
            return this._secretSalt;
        }

        public void SetSalt(byte[] value)
        {
            this._secretSalt = value;
        }

        /// <summary>
        /// The three public methods differ only in the fill byte, so the same password, salt and
        /// count give different keys for fills of 1, 2 and 3.
        /// </summary>
        public byte[] DeriveKeyFilledOnes(int iterations, int keyLength)
        {
            byte[] diversifier = new byte[BlockLength];
            for (int n = 0; n < BlockLength; n++)
            {
                diversifier[n] = 1;
            }
            return this.__generateKeyFromBytes(iterations, diversifier, keyLength);
        }

        public byte[] DeriveKeyFilledTwos(int iterations, int keyLength)
        {
            byte[] diversifier = new byte[BlockLength];
            for (int n = 0; n < BlockLength; n++)
            {
                diversifier[n] = 2;
            }
            return this.__generateKeyFromBytes(iterations, diversifier, keyLength);
        }

        public byte[] DeriveKeyFilledThrees(int iterations, int keyLength)
        {
            byte[] diversifier = new byte[BlockLength];
            for (int n = 0; n < BlockLength; n++)
            {
                diversifier[n] = 3;
            }
            return this.__generateKeyFromBytes(iterations, diversifier, keyLength);
        }

        private byte[] __generateKeyFromBytes(int iterations, byte[] diversifier, int keyLength)
        {
            HashAlgorithm hashAlgorithm = CryptoHelper.CreateHashAlgorithm(this._algName);
            // Digest size in bytes; each round of the loop below contributes this many bytes to
            // result.
            int hashLength = HeaderField.GetHashSize<HashAlgorithm>(hashAlgorithm, 552, 574) / 8;
            byte[] saltBlock = null;
            int i;

            //repeat the salt up to a multiple of the block length
            if (this._secretSalt == null || this._secretSalt.Length == 0)
            {
                saltBlock = SessionBase.EmptyBytes;
            }
            else
            {
                // The repeated salt fills a whole number of 64-byte blocks. Example: a 20-byte
                // salt, with RoundUp giving 1, fills 64 bytes as three full copies plus the first
                // 4 bytes of a fourth.
                saltBlock = new byte[BlockLength * (int)RdnSequence.RoundUp(this._secretSalt.Length / 64d, 544, 554)];
                for (i = 0; i < saltBlock.Length; ++i)
                    saltBlock[i] = this._secretSalt[i % this._secretSalt.Length];
            }

            //repeat the password the same way
            byte[] passwordBlock = null;
            // The length of these bytes includes the two trailing bytes that GetPasswordBytes
            // reserves, which affects how the password repeats.
            byte[] passwordBytes = this.GetPasswordBytes();
            if (passwordBytes == null || passwordBytes.Length == 0)
            {
                passwordBlock = SessionBase.EmptyBytes;
            }
            else
            {
                passwordBlock = new byte[BlockLength * (int)RdnSequence.RoundUp(passwordBytes.Length / 64d, 645, 655)];
                for (i = 0; i < passwordBlock.Length; ++i)
                    passwordBlock[i] = passwordBytes[i % passwordBytes.Length];
            }

            // Salt blocks come first, then password blocks. The loop below changes this array in
            // place after each round.
            ByteBuilder builder = new ByteBuilder();
            builder.Append(saltBlock);
            builder.Append(passwordBlock);
            byte[] input = builder.ToArray();

            // Example: keyLength 24 with a 16-byte digest, RoundUp giving 2, makes two digests (32
            // bytes) that are cut to 24 at the end.
            int blockCount = (int)RdnSequence.RoundUp((double)keyLength / (double)hashLength, 309, 319);
            byte[] result = SessionBase.EmptyBytes;
            for (i = 0; i < blockCount; ++i)
            {
                //hash the diversifier followed by the salt and password
                HashDigestField.InitializeHash<HashAlgorithm>(hashAlgorithm, 166, '\u00fb');
                CacheEntry4.TransformBlocks<HashAlgorithm>(hashAlgorithm, diversifier, 0, diversifier.Length, diversifier, 0, '\u03da', 937);
                MelmeTro.Formatters.nchar.TransformFinal<HashAlgorithm>(hashAlgorithm, input, 0, input.Length, 545, 595);
                byte[] hash_val = CryptoHelper.GetHashValue(hashAlgorithm);

                //rehash for the remaining iterations
                for (int j = 1; j < iterations; ++j)
                {
                    HashDigestField.InitializeHash<HashAlgorithm>(hashAlgorithm, 149, '\u00c8');
                    hash_val = ReplaySocket.ComputeKeyedHash<HashAlgorithm>(hashAlgorithm, hash_val, 497, 507);
                }

                //repeat the hash to fill a whole block
                byte[] expanded = new byte[BlockLength];
                // The digest is repeated to 64 bytes; a 20-byte digest gives three copies plus 4
                // more bytes.
                for (int j = 0; j < expanded.Length; j++)
                {
                    expanded[j] = hash_val[j % hash_val.Length];
                }

                //add the expanded hash plus one to each block of the input
                for (int j = 0; j < input.Length / BlockLength; ++j)
                {
                    // Adds expanded plus one to each 64-byte input block as a big-endian number. k
                    // runs down from 63, so byte 63 is least significant; the initial carry of 1
                    // supplies the plus one, and a carry out of byte 0 is dropped. With an empty
                    // salt and password there are no blocks, so every round hashes the same data.
                    int carry = 1;
                    for (int k = 63; k >= 0; k--)
                    {
                        carry += (input[j * BlockLength + k] & 0xFF) + (expanded[k] & 0xFF);
                        input[j * BlockLength + k] = (byte)carry;
                        carry >>= 8;
                    }
                }

                //append the hash to the result
                byte[] previous = BufferHelper.e(result);
                // result grows by one digest per round, and the earlier bytes keep their
                // positions.
                result = new byte[previous.Length + hash_val.Length];
                ArrayCopier.s<Array, Array>(previous, 0, result, 0, previous.Length, '\u0389', 901);
                Array.Copy(hash_val, 0, result, previous.Length, hash_val.Length);
            }

            //limit the output to the specific number of bytes the caller requested
            builder = new ByteBuilder();
            builder.Append(result);
            return builder.Slice(0, keyLength);
        }

        private byte[] GetPasswordBytes()
        {
            // An empty password gives no bytes, so no password block is added.
            if (ValueHelper.MeasureStringLength<string>(this._seedValue, 806, 819) == 0)
            {
                return SessionBase.EmptyBytes;
            }
            // Room for two bytes per character plus two more. Bytes the encoding does not write
            // stay zero, so a two-byte-per-character encoding leaves two zero bytes at the end.
            byte[] bytes_to_encode = new byte[(ValueHelper.MeasureStringLength<string>(this._seedValue, 624, 613) + 1) * 2];
            MelmeTro.help.odata.CalviLia_p_PseudoColumns_rst.PickEncoding(373, 332).GetBytes(this._seedValue, 0, ValueHelper.MeasureStringLength<string>(this._seedValue, 102, 115), bytes_to_encode, 0);
            return bytes_to_encode;
        }

        /// <summary>
        /// With the default empty password and salt, the hashed input is just the diversifier.
        /// </summary>
        public KeyDeriver()
        {
            this._algName = "MD5";
            this._seedValue = "";
            this._secretSalt = new byte[0];
        }

        /// <summary>
        /// protect data with the Windows data protection service
        /// </summary>
        /// <param name="userData">byte[] the data to protect</param>
        /// <param name="optionalEntropy">byte[] additional entropy</param>
        /// <param name="dataProtectionScope">DataProtectionScope the way that the service may access keys</param>
        /// <param name="guardValue">short unused</param>
        /// <param name="guardChar">char unused</param>
        /// <returns>the protected data</returns>
        internal static byte[] ProtectWithScope(byte[] userData, byte[] optionalEntropy, DataProtectionScope dataProtectionScope, short guardValue, char guardChar)
        {
            return ProtectedData.Protect(userData, optionalEntropy, dataProtectionScope);
        }
    }
}
