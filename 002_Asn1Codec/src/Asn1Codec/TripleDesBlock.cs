using System;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;

namespace Asn1Codec
{
    /// <summary>
    /// One 8-byte block through TripleDesCore. A 16-byte key gives two DES keys (the first is used
    /// again as the third); a 24-byte key gives three.
    /// </summary>
    internal sealed class TripleDesBlock : Org.BouncyCastle.Crypto.IBlockCipher
    {
        private readonly byte[] block = new byte[8];
        private uint[] firstKeys;
        private uint[] secondKeys;
        private uint[] thirdKeys;
        private bool encrypting;

        public string AlgorithmName { get { return "DESede"; } }

        public int GetBlockSize()
        {
            return 8;
        }

        public void Init(bool forEncryption, ICipherParameters parameters)
        {
            KeyParameter key = parameters as KeyParameter;
            if (key == null || (key.GetKey().Length != 16 && key.GetKey().Length != 24))
            {
                throw new ArgumentException("Triple DES needs a 16- or 24-byte key.");
            }
            byte[] keyBytes = key.GetKey();
            encrypting = forEncryption;
            firstKeys = BlowfishRounds.KeyWords(keyBytes, 0);
            secondKeys = BlowfishRounds.KeyWords(keyBytes, 8);
            thirdKeys = keyBytes.Length == 24 ? BlowfishRounds.KeyWords(keyBytes, 16) : firstKeys;
        }

        public int ProcessBlock(byte[] inBuf, int inOff, byte[] outBuf, int outOff)
        {
            Buffer.BlockCopy(inBuf, inOff, block, 0, 8);
            if (encrypting)
            {
                TripleDesCore.EncryptBlock(block, firstKeys, secondKeys, thirdKeys);
            }
            else
            {
                TripleDesCore.DecryptBlock(block, firstKeys, secondKeys, thirdKeys);
            }
            Buffer.BlockCopy(block, 0, outBuf, outOff, 8);
            return 8;
        }
    }
}
