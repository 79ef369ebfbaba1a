/*
 * Derives byte strings from a password, salt, hash name and iteration count. ComputeBlock totals
 * the lengths of its two output arrays, asks ComputeHmacCore for that many bytes and assigns them
 * in order to the arrays. The static ComputeHmac calls the same core directly. ComputeHmacCore
 * either delegates to Pbkdf2KeyDerivation or runs its own chained, iterated hashing loop,
 * depending on a check of hashName against "hmac". The instance holds only the hash name, password
 * and salt that ComputeBlock passes through.
 */
using System;
using System.Security.Cryptography;

namespace Asn1Codec
{
    internal sealed class HmacComputer
    {
        private string _hashName;
        private string _password;
        private byte[] _salt;

        public string GetHashName()
        {
            return this._hashName;
        }

        public void SetHashName(string value)
        {
            this._hashName = value;
        }

        public string GetPassword()
        {
            return this._password;
        }

        public void SetPassword(string value)
        {
            this._password = value;
        }

        public byte[] GetSalt()
        {
            return this._salt;
        }

        public void SetSalt(byte[] value)
        {
            this._salt = value;
        }

        /// <summary>
        /// ComputeFirstBlock and ComputeIndexedBlock both use digestAfterPassword false, which puts
        /// the previous digest before the password bytes.
        /// </summary>
        public void ComputeFirstBlock(byte[] first, byte[] second)
        {
            this.ComputeBlock(1, first, second, false);
        }

        public void ComputeIndexedBlock(int iterations, byte[] first, byte[] second)
        {
            this.ComputeBlock(iterations, first, second, false);
        }

        /// <summary>
        /// Example: 16- and 8-byte arrays ask the core for 24 bytes, with offset 0 for first and 16
        /// for second. A null array is skipped and claims no bytes; two nulls request zero bytes.
        /// </summary>
        public void ComputeBlock(int iterations, byte[] first, byte[] second, bool digestAfterPassword)
        {
            int numberOfDigitsInSecrets = 0;
            byte[] derived;
            int offset;

            //derive enough bytes to fill both outputs
            if (first != null)
                numberOfDigitsInSecrets += first.Length;
            if (second != null)
                numberOfDigitsInSecrets += second.Length;
            derived = HmacComputer.ComputeHmacCore(
                    iterations,
                    this._hashName,
                    this._password,
                    this._salt,
                    numberOfDigitsInSecrets,
                    digestAfterPassword);
            offset = 0;
            if (first != null)
            {
                ArrayCopier.s<Array, Array>(derived,
                                   offset,
                                   first,
                                   0,
                                   first.Length,
                                   '\u0257',
                                   603);
                offset += first.Length;
            }
            if (second != null)
            {
                ArrayCopier.s<Array, Array>(derived,
                                   offset,
                                   second,
                                   0,
                                   second.Length,
                                   '\u03de',
                                   978);
            }
        }

        /// <summary>
        /// Same as ComputeHmacCore with digestAfterPassword false; length is a byte count.
        /// </summary>
        public static byte[] ComputeHmac(int iterations, string hashName, string password, byte[] salt, int length)
        {
            return HmacComputer.ComputeHmacCore(
                    iterations,
                    hashName,
                    password,
                    salt,
                    (length),
                    false);
        }

        public static byte[] ComputeHmacCore(int iterations, string hashName, string password, byte[] salt, int length, bool digestAfterPassword)
        {
            HashAlgorithm temp_generator;
            int j;
            byte[] seedCurrent, testAgainst;
            int offset, intimityCopy;
            byte[] array, applyToResult;
            // If the N result for hashName and "hmac" is not negative, Pbkdf2KeyDerivation does
            // the work and is given length * 8. Otherwise the hash named hashName is used directly
            // in the loop below.
            if (!(StringIndexer.N<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(hashName, 238, 217), "hmac", 928, 976) < 0))
            {
                Pbkdf2KeyDerivation generator = new Pbkdf2KeyDerivation();
                generator.SetAlgorithmName(hashName);
                generator.SetDerivedLength(length * 8);
                generator.SetPassword(BufferHelper.Ux(password));
                generator.SetIterationCount(iterations);
                generator.SetSalt(salt);
                array = generator.DeriveKey();
            }
            else
            {
                // A null or empty password leaves the password bytes empty, and a null salt
                // becomes empty, so neither can be null inside the loop.
                temp_generator = CryptoHelper.CreateHashAlgorithm(hashName);
                seedCurrent = HmacComputer.emptyBytes;
                if (!(password == null || !(ValueHelper.MeasureStringLength<string>(password, 646, 659) > 0)))
                {
                    seedCurrent = BufferHelper.Ux(password);
                }
                if (salt == null)
                {
                    salt = HmacComputer.emptyBytes;
                }
                testAgainst = new byte[length];
                applyToResult = HmacComputer.emptyBytes;
                intimityCopy = 0;
                offset = 0;
                // Each pass makes one chained digest and takes as many of its bytes as still fit.
                // The previous digest, empty on the first pass, goes before or after the password
                // bytes as digestAfterPassword chooses, and the salt comes last. Example: 20 bytes
                // with a 16-byte digest take 16 bytes from pass one and 4 from pass two.
                while (offset < length)
                {
                    HashDigestField.InitializeHash<HashAlgorithm>(temp_generator, 743, '\u02ba');
                    if (!digestAfterPassword)
                    {
                        CacheEntry4.TransformBlocks<HashAlgorithm>(
                                temp_generator,
                                applyToResult,
                                0,
                                applyToResult.Length,
                                applyToResult,
                                0,
                                '\u017e',
                                269);
                    }
                    CacheEntry4.TransformBlocks<HashAlgorithm>(temp_generator,
                                            seedCurrent,
                                            0,
                                            seedCurrent.Length,
                                            seedCurrent,
                                            0,
                                            'X',
                                            43);
                    if (digestAfterPassword)
                    {
                        CacheEntry4.TransformBlocks<HashAlgorithm>(temp_generator,
                                                applyToResult,
                                                0,
                                                applyToResult.Length,
                                                applyToResult,
                                                0,
                                                '\u03c9',
                                                954);
                    }
                    MelmeTro.Formatters.nchar.TransformFinal<HashAlgorithm>(temp_generator,
                                                            salt,
                                                            0,
                                                            salt.Length,
                                                            382,
                                                            268);
                    applyToResult = CryptoHelper.GetHashValue(temp_generator);
                    // An iteration count of 1 or less skips rehashing, so the first digest of the
                    // pass is used as is.
                    for (j = 1; j < iterations; j++)
                    {
                        HashDigestField.InitializeHash<HashAlgorithm>(temp_generator, 785, '\u034c');
                        applyToResult = ReplaySocket.ComputeKeyedHash<HashAlgorithm>(temp_generator, applyToResult, 717, 711);
                    }
                    while (offset < length && intimityCopy < applyToResult.Length)
                    {
                        testAgainst[offset++] = applyToResult[intimityCopy++];
                    }
                    // Resets the read position so each new digest is taken from its first byte. A
                    // length of 0 skips the loop and returns an empty array.
                    intimityCopy = 0;
                }

                array = testAgainst;
            }
            return array;
        }

        /// <summary>
        /// Setters may later replace these defaults with null. In the own-loop path, a null
        /// password or salt is then treated as empty.
        /// </summary>
        public HmacComputer()
        {
            this._hashName = "MD5";
            this._password = "";
            this._salt = new byte[0];
        }

        private static byte[] emptyBytes = new byte[0];
    }
}
