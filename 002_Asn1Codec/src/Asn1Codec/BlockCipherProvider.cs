namespace Asn1Codec {
    /// <summary>
    /// Block cipher provider with a 128-bit key and a 64-bit block, using CBC mode
    /// without padding by default.
    /// </summary>

    using System;
    using System.Security.Cryptography;

    internal partial class BlockCipherProvider : CipherAlgorithmBase {

        /// <summary>
        /// Initializes a new instance of the cipher provider.
        /// </summary>

        public BlockCipherProvider() : base() {
            // Only a 128-bit key and a 64-bit block are legal. The mode defaults to CBC with no
            // padding, so the input length must be a multiple of 8 bytes.
            LegalKeySizesValue = new KeySizes[] {new KeySizes(128, 128, 0)};
            LegalBlockSizesValue = new KeySizes[] {new KeySizes(64, 64, 0)};
            BlockSizeValue = 64;
            FeedbackSizeValue = 64;
            KeySizeValue = 128;
            ModeValue = CipherMode.CBC;
            PaddingValue = PaddingMode.None;
        }


        /// <summary>
        /// Creates a decryptor object with the specified key and IV.
        /// </summary>

        public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV) {
            IDisposable _key = new lm(rgbKey, rgbIV, ModeValue, PaddingValue);
            return (ICryptoTransform)_key;
        }

        /// <summary>
        /// Creates an encryptor object with the specified key and IV.
        /// </summary>

        public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV) {
            object _key = new lV(rgbKey, rgbIV, ModeValue, PaddingValue);
            return (ICryptoTransform)_key;
        }

        /// <summary>
        /// Generates a random key to use for the algorithm.
        /// </summary>

        public override void GenerateKey() {
            // The key length is 128 / 8 = 16 random bytes.
            this.SetKey(CryptoHelper3.GenerateRandomBytes(KeySizeValue / 8));
        }

        /// <summary>
        /// Generates a random IV to use for the algorithm.
        /// </summary>
        
        public override void GenerateIV() {
            // The IV length is the feedback size in bytes, 64 / 8 = 8, matching the block.
            this.SetIV(CryptoHelper3.GenerateRandomBytes(FeedbackSizeValue / 8));
        }

        /// <summary>
        /// Sets the secret key used for the symmetric algorithm.
        /// </summary>

        public override void SetKey(byte[] value) {
            base.SetKey(value);
        }
    }
}
