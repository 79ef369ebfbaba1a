/*
 * Sets a symmetric cipher's allowed sizes and defaults, then passes key, IV, mode and padding to
 * separate transform classes for encrypting and decrypting. Key and IV generation draw random
 * bytes sized from the current key and feedback sizes.
 */
using System;
using System.Security.Cryptography;

namespace Asn1Codec {
    /// <summary>CAST-128 (CAST5, RFC 2144), as its 003 twin BlockCipher: keys of 40 to 128 bits, a 64-bit block.</summary>
    internal class BlockCipher2 : CipherAlgorithmBase {
        protected const int BlockBytes = 16;

        public BlockCipher2() {
            BlockCipher2 e = this;
            Array c = new KeySizes[1];
            (c as KeySizes[])[0] = new KeySizes(40, 128, 8);
            e.LegalKeySizesValue =  c as KeySizes[];
            BlockCipher2 f = this;
            c = new KeySizes[1];
            (c as KeySizes[])[0] = new KeySizes(64, 64, 0);
            f.LegalBlockSizesValue =  c as KeySizes[];
            BlockSizeValue = 64;
            FeedbackSizeValue = 64;
            KeySizeValue = 128;
            ModeValue = CipherMode.CBC;
            PaddingValue = PaddingMode.None;
        }

        public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv) {           
            IDisposable f = new Block8PaddedTransform(key, iv, ModeValue, PaddingValue);
            return (ICryptoTransform) f;
        }

        public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv) {
            IDisposable f = new Block8Transform(key, iv, ModeValue, PaddingValue);
            return (ICryptoTransform) f;
        }

        public override void GenerateKey() {
            // With the default KeySizeValue of 128, this asks for 16 random bytes.
            SetKey(CryptoHelper3.GenerateRandomBytes(KeySizeValue / 8));
        }

        public override void GenerateIV() {
            // The IV length follows the feedback size: 64 / 8 gives 8 bytes, one block.
            SetIV(CryptoHelper3.GenerateRandomBytes(FeedbackSizeValue / 8));
        }

        public override void SetKey(byte[] key) {
            base.SetKey(key);
        }
    }
}
