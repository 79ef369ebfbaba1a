/*
 * Derives key bytes from a password and salt by chaining a keyed 20-byte digest, in the
 * block-and-XOR scheme of PBKDF2. Password, Salt and IterationCount must be set before DeriveKey,
 * which builds the key one block at a time.
 */
using System;
                                using MelmeTro;
using System.Security;
using System.Security.Cryptography;

namespace Ciphers
{
    internal sealed partial class Pbkdf2
    {
        internal byte[] Password = null;
        internal byte[] Salt = null;
        internal int IterationCount = 0;

        public Pbkdf2()
        {
        }

        public Pbkdf2(byte[] password, byte[] salt, int iterationCount)
        {
            Password = password;
            Salt = salt;
            IterationCount = iterationCount;
        }

        public void SetPassword(byte[] password)
        {
            Password = password;
        }

        public void SetSalt(byte[] salt)
        {
            Salt = salt;
        }

        public void SetIterationCount(int iterationCount)
        {
            IterationCount = iterationCount;
        }

        private byte[] ComputeHmac(byte[] key, byte[] data)
        {
            return ProfileSchema.ComputeDigest<HashAlgorithm>(new Sha1Hash(key), data, 93, 'p') as byte[];
        }

        /// <summary>
        /// Each iteration feeds the previous digest back in and XORs it into result. With an
        /// IterationCount of 0 or less, the block stays all zeros.
        /// </summary>
        private byte[] ComputeBlock(byte[] password, byte[] salt, int blockIndex)
        {
            byte[] input = new byte[salt.Length + 4];
            ArrayUtil.m(salt, 0, input, 0, salt.Length);
            // Only the last of the four index bytes after the salt is set; the other three stay
            // zero.
            input[salt.Length + 3] = (byte)blockIndex;
            byte[] hash = input;
            byte[] result = new byte[20];
            for (int iteration = 1; iteration <= IterationCount; iteration++)
            {
                hash = ComputeHmac(password, hash);
                for (int i = 0; i < hash.Length; i++)
                {
                    result[i] ^= hash[i];
                }
            }
            return result;
        }

        public byte[] DeriveKey(int length)
        {
            int hashLength = 20;
            // Rounds up to whole 20-byte blocks. For a length of 50, blockCount is 1 + 49/20 = 3,
            // padding is 10, and the last block contributes 10 bytes at offset 40.
            int blockCount = 1 + (length - 1) / hashLength;
            int padding = hashLength * blockCount - length;
            int lastBlockLength = hashLength - padding;
            byte[] key = new byte[length];
            for (int block = 0; block < blockCount; block++)
            {
                byte[] blockBytes = ComputeBlock(Password, Salt, block + 1);
                int count = hashLength;
                if (block + 1 == blockCount)
                {
                    count = lastBlockLength;
                }
                ArrayUtil.m(blockBytes, 0, key, 20 * block, count);
            }
            return key;
        }


    }
}
