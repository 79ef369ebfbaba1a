/*
 * Configures a cipher with 64-bit blocks and keys from 1 to 448 bits, and hands the key, IV, mode
 * and padding to BlowfishEncryptor or BlowfishDecryptor. Mode and padding are read when a
 * transform is created, so set them before the create call.
 */
using System.Security.Cryptography;

namespace SqlFunctions
{
    internal class BlowfishAlgorithm : CipherBase
    {
        public BlowfishAlgorithm()
        {
            this.LegalKeySizesValue = new KeySizes[]
            {
                new KeySizes(1, 448, 1)
            };
            this.LegalBlockSizesValue = new KeySizes[]
            {
                new KeySizes(64, 64, 0)
            };
            // BlockSizeValue and FeedbackSizeValue are both 64 bits, matching the 8-byte blocks
            // the transforms are built with.
            this.BlockSizeValue = 64;
            this.FeedbackSizeValue = 64;
            this.KeySizeValue = 128;
            this.ModeValue = CipherMode.CBC;
            this.PaddingValue = PaddingMode.None;
        }
        public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
        {
            ICryptoTransform result = new BlowfishDecryptor(key, iv, this.ModeValue, this.PaddingValue);
            return result;
        }
        public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
        {
            ICryptoTransform result = new BlowfishEncryptor(key, iv, this.ModeValue, this.PaddingValue);
            return result;
        }
        public override void GenerateKey()
        {
            // The default key size of 128 bits gives a 16-byte key.
            this.SetKey(CryptoUtil.GenerateRandomBytes(this.KeySizeValue / 8));
        }
        public override void GenerateIV()
        {
            // The IV is one block, 8 bytes, whatever the feedback size.
            this.SetIV(CryptoUtil.GenerateRandomBytes(this.BlockSizeValue / 8));
        }
        public override void SetKey(byte[] key)
        {
            base.SetKey(key);
        }
    }
}
