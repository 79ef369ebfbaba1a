/*
 * Sets up a symmetric cipher with a 64-bit block, keys of 1 to 448 bits in 1-bit steps (128 by
 * default), CBC mode and no padding. Each call to create an encryptor or decryptor builds a fresh
 * transform from the given key and IV plus the algorithm's current mode and padding. Random keys
 * and IVs are drawn from CryptoHelper3.GenerateRandomBytes.
 */
using System.Security.Cryptography;

namespace Asn1Codec
{
    internal class CipherAlgorithm : CipherAlgorithmBase
    {
        public CipherAlgorithm()
        {
            this.LegalKeySizesValue = new KeySizes[] { new KeySizes(1, 448, 1) };
            this.LegalBlockSizesValue = new KeySizes[] { new KeySizes(64, 64, 0) };
            this.BlockSizeValue = 64;
            this.FeedbackSizeValue = 64;
            this.KeySizeValue = 128;
            this.ModeValue = CipherMode.CBC;
            this.PaddingValue = PaddingMode.None;
        }
        public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
        {
            return new CipherDecryptor(key, iv, ModeValue, PaddingValue);
        }
        public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
        {
            return new BlowfishEncryptor(key, iv, ModeValue, PaddingValue);
        }
        public override void GenerateKey()
        {
            // KeySizeValue counts bits, so the default of 128 asks for 16 random bytes.
            this.SetKey(CryptoHelper3.GenerateRandomBytes(KeySizeValue / 8));
        }
        public override void GenerateIV()
        {
            // The IV is one block, 8 bytes, whatever the feedback size.
            this.y(CryptoHelper3.GenerateRandomBytes(BlockSizeValue / 8));
        }
        public override void SetKey(byte[] key)
        {
            base.SetKey(key);
        }
    }
}
