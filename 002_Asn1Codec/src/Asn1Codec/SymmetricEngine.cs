using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;

namespace Asn1Codec
{
    /// <summary>
    /// AES with a 128-bit block; key sizes 128, 192 or 256 bits (step 64). Defaults are a 256-bit
    /// key, CBC and no padding. The block routines are AesCore's.
    /// </summary>
    internal class SymmetricEngine : EngineCipherAlgorithm
    {
        public SymmetricEngine()
        {
            LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 256, 64) };
            LegalBlockSizesValue = new KeySizes[] { new KeySizes(128, 128, 0) };
            BlockSizeValue = 128;
            FeedbackSizeValue = 128;
            KeySizeValue = 256;
            ModeValue = CipherMode.CBC;
            PaddingValue = PaddingMode.None;
        }

        protected override Org.BouncyCastle.Crypto.IBlockCipher CreateEngine()
        {
            return new BlockEngine();
        }

        /// <summary>
        /// One 16-byte block through AesCore with the schedule its ExpandKey makes for the
        /// direction the transform runs.
        /// </summary>
        private sealed class BlockEngine : Org.BouncyCastle.Crypto.IBlockCipher
        {
            private readonly uint[] roundKeys = new uint[64];
            private readonly uint[] inverseKeys = new uint[64];
            private readonly byte[] block = new byte[16];
            private int rounds;
            private bool encrypting;

            public string AlgorithmName { get { return "AES"; } }

            public int GetBlockSize()
            {
                return 16;
            }

            public void Init(bool forEncryption, ICipherParameters parameters)
            {
                KeyParameter key = parameters as KeyParameter;
                if (key == null)
                {
                    throw new ArgumentException("AES needs a key.");
                }
                encrypting = forEncryption;
                rounds = AesCore.ExpandKey(key.GetKey(), roundKeys, inverseKeys);
            }

            public int ProcessBlock(byte[] inBuf, int inOff, byte[] outBuf, int outOff)
            {
                Buffer.BlockCopy(inBuf, inOff, block, 0, 16);
                if (encrypting)
                {
                    AesCore.EncryptBlock(block, roundKeys, rounds);
                }
                else
                {
                    AesCore.DecryptBlock(block, inverseKeys, rounds);
                }
                Buffer.BlockCopy(block, 0, outBuf, outOff, 16);
                return 16;
            }
        }
    }
}
