using System.Security.Cryptography;

namespace SqlFunctions
{
    /// <summary>
    /// Base for symmetric algorithms that exposes key, block and feedback
    /// settings through methods.
    /// </summary>
    internal abstract class SymmetricCipherBase2 : SymmetricAlgorithm
    {
        internal static char[] charBuffer;

        /// <summary>
        /// Gets or sets the size, in bits, of the key to use in this instance.
        /// </summary>
        /// <returns>The size, in bits, of the key to use in this instance.</returns>
        public virtual int GetKeySize()
        {
            return KeySize;
        }

        /// <summary>
        /// Gets or sets the size, in bits, of the key to use in this instance.
        /// </summary>
        /// <param name="size_">the size, in bits, of the key to use in this instance.</param>
        public virtual void SetKeySize(int size_)
        {
            // The base setter throws CryptographicException for sizes outside LegalKeySizes, and
            // clears the current key.
            KeySize = size_;
        }

        /// <summary>
        /// Gets or sets the size, in bits, of the data block to use in this instance.
        /// </summary>
        /// <returns>The size, in bits, of the data block to use in this instance.</returns>
        public virtual int GetBlockSize()
        {
            return BlockSize;
        }

        /// <summary>
        /// Gets or sets the size, in bits, of the data block to use in this instance.
        /// </summary>
        /// <param name="size_">The size, in bits, of the data block to use in this instance.</param>
        public virtual void SetBlockSize(int size_)
        {
            // The base setter checks the size against LegalBlockSizes and clears the current IV.
            BlockSize = size_;
        }

        /// <summary>
        /// Gets or sets the size, in bits, of the feedback buffer to use in this cryptographic session.
        /// </summary>
        /// <returns>The size, in bits, of the feedback buffer.</returns>
        /// <remarks>
        /// A feedback buffer is used to cache intermediate results.
        /// This value must be a divisor of the BlockSize used
        /// in this instance.
        /// </remarks>
        public virtual int GetFeedbackSize()
        {
            return FeedbackSize;
        }

        /// <summary>
        /// Gets or sets the size, in bits, of the feedback buffer to use in this cryptographic session.
        /// </summary>
        /// <param name="size_">The size, in bits, of the feedback buffer to use in this cryptographic session.</param>
        /// <remarks>
        /// This value is used only in Cipher Feedback (CFB) and Output Feedback (OFB) modes.
        /// A feedback buffer is used to cache intermediate results.
        /// This value must be a divisor of the <see cref="BlockSize" /> used
        /// in this instance.
        /// </remarks>
        public virtual void SetFeedbackSize(int size_)
        {
            FeedbackSize = size_;
        }

        /// <summary>
        /// Gets or sets the initialization vector (IV) to use for this cryptographic operation.
        /// </summary>
        /// <returns>The initialization vector (IV).</returns>
        /// <remarks>
        /// The IV is used as a starting point for encryption
        /// and decryption of the first cipher depending on implementation.
        /// </remarks>
        public virtual byte[] GetIV()
        {
            // The base IV getter calls GenerateIV when no IV is set yet.
            return this.IV;
        }

        /// <summary>
        /// Gets or sets the initialization vector (IV) to use for this cryptographic operation.
        /// </summary>
        /// <param name="value">The initialization vector to use.</param>
        public virtual void SetIV(byte[] value)
        {
            // Stores a copy, so later changes to the caller's array do not alter the IV. A null
            // value throws NullReferenceException.
            this.IV = (byte[])value.Clone();
        }

        /// <summary>
        /// Gets or sets the key to use for this cryptographic operation.
        /// </summary>
        /// <returns>The secret key to use for this cryptographic operation.</returns>
        /// <remarks>The cipher key for this cryptographic session.</remarks>
        public virtual byte[] GetKey()
        {
            return Key;
        }

        /// <summary>
        /// Gets or sets the key to use for this cryptographic operation.
        /// </summary>
        /// <param name="value">The secret key to use for this cryptographic operation.</param>
        public virtual void SetKey(byte[] value)
        {
            // Stores a copy. The base Key setter rejects lengths outside LegalKeySizes.
            Key = (byte[])value.Clone();
        }

        /// <summary>
        /// Gets or sets the mode of operation.
        /// </summary>
        public override CipherMode Mode
        {
            get
            {
                return base.Mode;
            }
            set
            {
                // The base setter accepts only CBC through CFB, so CTS is stored in ModeValue
                // directly. Any other value goes to base.Mode, which throws CryptographicException
                // before ModeValue is set.
                if (value != System.Security.Cryptography.CipherMode.CTS &&
                    (value < System.Security.Cryptography.CipherMode.CBC || System.Security.Cryptography.CipherMode.CFB < value))
                {
                    base.Mode = value;
                }
                ModeValue = value;
            }
        }
    }
}
