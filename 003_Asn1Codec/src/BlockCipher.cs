/*
 * Describes a symmetric cipher with 64-bit blocks and keys of 40 to 128 bits, defaulting to CBC
 * mode with no padding. It passes its current mode and padding to one transform type for
 * decryption and a different one for encryption.
 */
using System.Security.Cryptography;
namespace Asn1Codec
{
    internal class BlockCipher : SymmetricAlgorithmBase
    {
        protected const int DefaultKeyLength = 16;
        public BlockCipher()
        {
            LegalKeySizesValue = new KeySizes[] { new KeySizes(40, 128, 8) };
            LegalBlockSizesValue = new KeySizes[] { new KeySizes(64, 64, 0) };
            BlockSizeValue = 64;
            FeedbackSizeValue = 64;
            KeySizeValue = 128;
            ModeValue = CipherMode.CBC;
            PaddingValue = PaddingMode.None;
        }
        public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
        {
            KeyedModeTransform transform = new KeyedModeTransform(key, iv, ModeValue, PaddingValue);
            return transform;
        }
        public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
        {
            KeyedBlockTransform transform = new KeyedBlockTransform(key, iv, ModeValue, PaddingValue);
            return transform;
        }
        public override void GenerateKey()
        {
            // With the default 128-bit key size, this draws 16 random bytes.
            SetKey(CryptoBridge.GenerateRandomBytes(KeySizeValue / 8));
        }
        public override void GenerateIV()
        {
            // A feedback size of 64 gives an 8-byte IV, one block long.
            SetIV(CryptoBridge.GenerateRandomBytes(FeedbackSizeValue / 8));
        }
        public override void SetKey(byte[] key)
        {
            base.SetKey(key);
        }
    }
}
