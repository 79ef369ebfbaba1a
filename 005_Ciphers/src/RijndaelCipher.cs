/*
 * Implements a Rijndael cipher with a fixed 128-bit block on top of CipherBase. The constructor
 * sets legal sizes and defaults, random keys and IVs come from CryptoBridge, and encryption and
 * decryption go to separate transform classes built from the current mode and padding.
 */
using System;
using System.Security.Cryptography;
using System.Threading;
using CryptoBridge = Asn1Codec.CryptoHelper3;

namespace Ciphers
{
    internal class RijndaelCipher : CipherBase
    {
        public RijndaelCipher()
        {
            // KeySizes(128, 256, 64) allows 128, 192 and 256-bit keys, while the block stays at
            // 128 bits. Defaults are a 256-bit key, CBC and no padding.
            LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 256, 64) };
            LegalBlockSizesValue = new KeySizes[] { new KeySizes(128, 128, 0) };
            BlockSizeValue = 128;
            FeedbackSizeValue = 128;
            KeySizeValue = 256;
            ModeValue = CipherMode.CBC;
            PaddingValue = PaddingMode.None;
        }

        public override void GenerateKey()
        {
            // KeySizeValue is in bits, so the default 256 gives a 32-byte key.
            SetKeyBytes(CryptoBridge.GenerateRandomBytes(KeySizeValue / 8));
        }

        public override void GenerateIV()
        {
            // The IV length follows the block size. At 128 bits that is 16 bytes, one block.
            InitVector(CryptoBridge.GenerateRandomBytes(BlockSizeValue / 8));
        }

        public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
        {
            return new KeyScheduleCipher(rgbKey, rgbIV, ModeValue, PaddingValue);
        }

        public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
        {
            return new BlockCipherEncryptor2(rgbKey, rgbIV, ModeValue, PaddingValue);
        }

        internal sealed class AsyncResultState
        {
            internal ManualResetEvent CompletionEvent;
            internal bool CompletedSynchronously;
            internal AsyncCallback Callback;

            internal AsyncResultState()
            {
            }
        }
    }
}
