using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;

namespace Asn1Codec
{
    /// <summary>
    /// XXTEA (corrected block TEA): a 128-bit key and a block of any whole number of 32-bit words
    /// from two up, 64 bits by default. Words are read big-endian.
    /// </summary>
    internal sealed class ql : EngineCipherAlgorithm
    {
        private const uint Delta = 2654435769u;

        public ql()
        {
            LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 128, 0) };
            LegalBlockSizesValue = new KeySizes[] { new KeySizes(64, 2147483615, 32) };
            BlockSizeValue = 64;
            FeedbackSizeValue = 64;
            KeySizeValue = 128;
            ModeValue = CipherMode.CBC;
            PaddingValue = PaddingMode.None;
        }

        /// <summary>The engine runs at the block size set when the transform is made.</summary>
        protected override Org.BouncyCastle.Crypto.IBlockCipher CreateEngine()
        {
            return new BlockEngine(BlockSizeValue / 8);
        }

        private static uint ReadUInt32(byte[] buffer, int offset)
        {
            return (uint)buffer[offset] << 24 | (uint)buffer[offset + 1] << 16 | (uint)buffer[offset + 2] << 8 | buffer[offset + 3];
        }

        private static void WriteUInt32(uint value, byte[] buffer, int offset)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static uint Mix(uint sum, uint y, uint z, uint[] key, int index, uint e)
        {
            return ((z >> 5 ^ y << 2) + (y >> 3 ^ z << 4)) ^ ((sum ^ y) + (key[(index & 3) ^ (int)e] ^ z));
        }

        /// <summary>Encrypts the whole buffer in place; 52 / n + 6 rounds for n words.</summary>
        internal static void Encrypt(byte[] data, uint[] key)
        {
            int n = data.Length >> 2;
            uint[] v = new uint[n];
            for (int i = 0; i < n; i++)
            {
                v[i] = ReadUInt32(data, i * 4);
            }
            int rounds = 52 / n + 6;
            uint sum = 0;
            uint z = v[n - 1];
            while (rounds-- > 0)
            {
                sum += Delta;
                uint e = sum >> 2 & 3;
                for (int i = 0; i < n; i++)
                {
                    uint y = v[(i + 1) % n];
                    v[i] += Mix(sum, y, z, key, i, e);
                    z = v[i];
                }
            }
            for (int i = 0; i < n; i++)
            {
                WriteUInt32(v[i], data, i * 4);
            }
        }

        /// <summary>Undoes Encrypt in place.</summary>
        internal static void Decrypt(byte[] data, uint[] key)
        {
            int n = data.Length >> 2;
            uint[] v = new uint[n];
            for (int i = 0; i < n; i++)
            {
                v[i] = ReadUInt32(data, i * 4);
            }
            int rounds = 52 / n + 6;
            uint sum = (uint)(rounds * Delta);
            uint y = v[0];
            while (sum != 0)
            {
                uint e = sum >> 2 & 3;
                for (int i = n - 1; i >= 0; i--)
                {
                    uint z = v[(i + n - 1) % n];
                    v[i] -= Mix(sum, y, z, key, i, e);
                    y = v[i];
                }
                sum -= Delta;
            }
            for (int i = 0; i < n; i++)
            {
                WriteUInt32(v[i], data, i * 4);
            }
        }

        private sealed class BlockEngine : Org.BouncyCastle.Crypto.IBlockCipher
        {
            private readonly byte[] block;
            private readonly uint[] key = new uint[4];
            private bool encrypting;

            internal BlockEngine(int blockBytes)
            {
                block = new byte[blockBytes];
            }

            public string AlgorithmName { get { return "XXTEA"; } }

            public int GetBlockSize()
            {
                return block.Length;
            }

            public void Init(bool forEncryption, ICipherParameters parameters)
            {
                KeyParameter keyParameter = parameters as KeyParameter;
                if (keyParameter == null || keyParameter.GetKey().Length != 16)
                {
                    throw new ArgumentException("XXTEA needs a 16-byte key.");
                }
                encrypting = forEncryption;
                for (int i = 0; i < 4; i++)
                {
                    key[i] = ReadUInt32(keyParameter.GetKey(), i * 4);
                }
            }

            public int ProcessBlock(byte[] inBuf, int inOff, byte[] outBuf, int outOff)
            {
                Buffer.BlockCopy(inBuf, inOff, block, 0, block.Length);
                if (encrypting)
                {
                    Encrypt(block, key);
                }
                else
                {
                    Decrypt(block, key);
                }
                Buffer.BlockCopy(block, 0, outBuf, outOff, block.Length);
                return block.Length;
            }
        }
    }
}
