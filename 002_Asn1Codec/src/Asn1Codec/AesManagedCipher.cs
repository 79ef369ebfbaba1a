/*
 * Configures a SymmetricCipherBase for keys of 128, 192 or 256 bits and 128-bit blocks, defaulting
 * to a 256-bit key, CBC and no padding. It passes the chosen key, IV, mode and padding to
 * BlockEncryptor for encryption or Aes128Transform for decryption.
 */
using System.Security.Cryptography;

namespace Asn1Codec {
    internal class AesManagedCipher : SymmetricCipherBase {
        
        public AesManagedCipher() {
            this.LegalKeySizesValue = new KeySizes[] {
                    new KeySizes(128, 256, 64)};
            this.LegalBlockSizesValue = new KeySizes[] {
                    new KeySizes(128, 128, 0)};
            BlockSizeValue = 128;
            FeedbackSizeValue = 128;
            KeySizeValue = 256;
            ModeValue = CipherMode.CBC;
            PaddingValue = PaddingMode.None;
        }
        
        /// <summary>
        /// The key length follows KeySizeValue, so the default gives 32 random bytes; set KeySize
        /// first to get a shorter key.
        /// </summary>
        public override void GenerateKey() {
            SetKeyBytes(CryptoHelper.GenerateRandomBytes(KeySizeValue / 8));
        }
        
        public override void GenerateIV() {
            // The IV is sized from the block size, 128 bits, so it is 16 bytes, one block,
            // whatever feedback size is set.
            SetIVBytes(CryptoHelper.GenerateRandomBytes(BlockSizeValue / 8));
        }
        
        public override ICryptoTransform CreateDecryptor(byte[] array, byte[] array2) {
            object result = new Aes128Transform(array, array2, this.ModeValue, this.PaddingValue);
            return ((ICryptoTransform)result);
        }
        
        public override ICryptoTransform CreateEncryptor(byte[] array, byte[] array2) {
            object result = new BlockEncryptor(array, array2, this.ModeValue, this.PaddingValue);
            return ((ICryptoTransform)(result));
        }
    }
}
