using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;

namespace Asn1Codec
{
    /// <summary>
    /// XTEA: 64-bit block, 128-bit key, words read big-endian. Y sets the number of cycles (32 by
    /// default), M the variant: 1 groups each step as ((v &lt;&lt; 4 ^ v &gt;&gt; 5) + v) ^ (sum + key), the
    /// standard form; 0 as (v &lt;&lt; 4) ^ ((v &gt;&gt; 5) + v) ^ (sum + key).
    /// </summary>
    internal class XteaCipher : EngineCipherAlgorithm
    {
        private const uint Delta = 2654435769u;
        private int rounds = 32;
        private int variant = 1;

        public XteaCipher()
        {
            LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 128, 0) };
            LegalBlockSizesValue = new KeySizes[] { new KeySizes(64, 64, 0) };
            BlockSizeValue = 64;
            FeedbackSizeValue = 64;
            KeySizeValue = 128;
            ModeValue = CipherMode.CBC;
            PaddingValue = PaddingMode.None;
        }

        public void Y(int value)
        {
            rounds = value;
        }

        public void M(int value)
        {
            variant = value;
        }

        /// <summary>The engine takes the cycles and variant set when the transform is made.</summary>
        protected override Org.BouncyCastle.Crypto.IBlockCipher CreateEngine()
        {
            return new BlockEngine(rounds, variant);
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

        private static uint Mix(uint v, int variant)
        {
            return variant == 0 ? v << 4 ^ (v >> 5) + v : (v << 4 ^ v >> 5) + v;
        }

        private sealed class BlockEngine : Org.BouncyCastle.Crypto.IBlockCipher
        {
            private readonly uint[] key = new uint[4];
            private readonly int rounds;
            private readonly int variant;
            private bool encrypting;

            internal BlockEngine(int rounds, int variant)
            {
                this.rounds = rounds;
                this.variant = variant;
            }

            public string AlgorithmName { get { return "XTEA"; } }

            public int GetBlockSize()
            {
                return 8;
            }

            public void Init(bool forEncryption, ICipherParameters parameters)
            {
                KeyParameter keyParameter = parameters as KeyParameter;
                if (keyParameter == null || keyParameter.GetKey().Length != 16)
                {
                    throw new ArgumentException("XTEA needs a 16-byte key.");
                }
                encrypting = forEncryption;
                for (int i = 0; i < 4; i++)
                {
                    key[i] = ReadUInt32(keyParameter.GetKey(), i * 4);
                }
            }

            public int ProcessBlock(byte[] inBuf, int inOff, byte[] outBuf, int outOff)
            {
                uint v0 = ReadUInt32(inBuf, inOff);
                uint v1 = ReadUInt32(inBuf, inOff + 4);
                if (encrypting)
                {
                    uint sum = 0;
                    for (int i = 0; i < rounds; i++)
                    {
                        v0 += Mix(v1, variant) ^ sum + key[sum & 3];
                        sum += Delta;
                        v1 += Mix(v0, variant) ^ sum + key[sum >> 11 & 3];
                    }
                }
                else
                {
                    uint sum = unchecked(Delta * (uint)rounds);
                    for (int i = 0; i < rounds; i++)
                    {
                        v1 -= Mix(v0, variant) ^ sum + key[sum >> 11 & 3];
                        sum -= Delta;
                        v0 -= Mix(v1, variant) ^ sum + key[sum & 3];
                    }
                }
                WriteUInt32(v0, outBuf, outOff);
                WriteUInt32(v1, outBuf, outOff + 4);
                return 8;
            }
        }
    }
}
