using System.Security.Cryptography;

namespace SqlFunctions
{
    /// <summary>
    /// Provides a base class for an implementation of the 128-bit
    /// Rijndael algorithm for a particular provider implementation.
    /// </summary>
    internal class AesCipher2 : SymmetricCipherBase2
    {
		/// <summary>
		/// Creates a new instance of this class.
		/// </summary>
        public AesCipher2() : base()
        {
            // Keys may be 128, 192 or 256 bits, in steps of 64. Blocks are fixed at 128 bits.
            LegalKeySizesValue = new KeySizes[]{
                new KeySizes(128, 256, 64)
            };

            LegalBlockSizesValue = new KeySizes[]{
                new KeySizes(128, 128, 0)
            };

            BlockSizeValue = 128;
            // Feedback equals the 128-bit block, so GenerateIV yields 16 bytes.
            FeedbackSizeValue = BlockSizeValue;

            KeySizeValue = 256;
            ModeValue = System.Security.Cryptography.CipherMode.CBC;
            // Padding is None by default, so callers must choose padding explicitly.
            PaddingValue = System.Security.Cryptography.PaddingMode.None;
        }

        public override void GenerateKey()
        {
            // KeySizeValue is in bits. The default of 256 gives 32 random bytes.
            SetKey(CryptoUtil.GenerateRandomBytes(KeySizeValue / 8));
        }

        public override void GenerateIV()
        {
            SetIV(CryptoUtil.GenerateRandomBytes(FeedbackSizeValue / 8));
        }

        /// <summary>
        /// Creates a symmetric decryptor object.
        /// </summary>
        /// <param name="key">The secret key to use for the symmetric algorithm.</param>
        /// <param name="iv">The initialization vector to use for the symmetric aglorithm.</param>
        /// <returns>An <see cref="ICryptoTransform" /> structure.</returns>
        public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
        {
            // Mode and padding are read when the transform is created, so changing them later does
            // not affect an existing transform.
            ICryptoTransform v = new AesDecryptTransform(key, iv, ModeValue, PaddingValue);
            return v;
        }

        /// <summary>
        /// Creates a symmetric encryptor object.
        /// </summary>
        /// <param name="key">The secret key to use for the symmetric algorithm.</param>
        /// <param name="iv">The initialization vector to use for the symmetric aglorithm.</param>
        /// <returns>An <see cref="ICryptoTransform" /> structure.</returns>
        public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
        {
            ICryptoTransform v = new AesEncryptTransform(key, iv, ModeValue, PaddingValue);
            return v;
        }
    }
}
