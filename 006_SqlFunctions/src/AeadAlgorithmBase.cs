/*
 * Holds the nonce, tag and IV shared by authenticated ciphers and routes every encryptor or
 * decryptor request to the two abstract factories, CreateEncryptorCore and CreateDecryptorCore,
 * that a subclass supplies. Encryption passes the stored key, IV and nonce. Decryption also passes
 * the stored Tag, which is an empty array until SetTag runs. Tag lengths are checked in bits
 * against LegalTagSizes, which a subclass must fill in before any length is accepted.
 */
using System.Security.Cryptography;

namespace SqlFunctions
{
    //
	// SymmetricCipher.cs
	// General implementation of a symmetric cipher
	//
	abstract internal class AeadAlgorithmBase : SymmetricCipherBase
    {
        #region Data

        /// <summary>
        /// Tag length in bits as accepted by SetTagLength; it stays 0 until a valid length has been
        /// set.
        /// </summary>
        private int                          tagLength;

        #endregion
        #region Methods

        public abstract ICipherStream CreateEncryptorCore(byte[] key, byte[] iv, byte[] nonceBytes);
        public abstract ICipherStream CreateDecryptorCore(byte[] key, byte[] iv, byte[] nonceBytes, byte[] tag);
        public virtual void SetNonce(byte[] value)
        {
            // The caller's array is cloned, so later changes to it leave the stored nonce alone;
            // GetNonce, by contrast, returns the stored array itself.
            nonce = (byte[])value.Clone();
        }
        public virtual byte[] GetNonce()
        {
            byte[] result = nonce;
            return result;
        }
        public virtual void SetTag(byte[] value)
        {
            Tag = value;
            // Tag is stored as given, then its length is checked in bits: a 12-byte tag gives 96
            // and a 16-byte tag gives 128. A length outside LegalTagSizes throws
            // CryptographicException.
            SetTagLength(Tag.Length * 8);
        }
        public virtual byte[] GetTag()
        {
            byte[] result = Tag;
            return result;
        }
        public virtual int GetTagLength()
        {
            int result = tagLength;
            return result;
        }
        public virtual void SetTagLength(int value)
        {
            bool isValid = IsValidTagLength(value);
            if (!isValid)
            {
                throw new CryptographicException("Tag length is not valid.");
            }
            tagLength = value;
        }
        public override void SetIV(byte[] value)
        {
            IVValue = (byte[])value.Clone();
        }
        public virtual bool TrySetIv(byte[] value)
        {
            bool result;
            // Lengths are passed in bits, so a 12-byte IV is checked as 96. In this class
            // IsValidIvLength accepts every length, so a subclass override is the only way to
            // reach the false branch.
            bool invalid = !IsValidIvLength(value.Length * 8);
            if (!invalid)
            {
                IVValue = (byte[])value.Clone();
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }
        public override ICryptoTransform CreateEncryptor()
        {
            ICryptoTransform transform;
            bool hasKey = !(KeyValue == null);
            if (!hasKey)
            {
                // A missing key is generated here for encryption only; CreateDecryptor has no such
                // step and passes KeyValue as it is.
                GenerateKey();
            }
            transform = CreateEncryptorInternal(KeyValue, IVValue, nonce);
            return transform;
        }
        public override ICryptoTransform CreateDecryptor()
        {
            ICryptoTransform transform = CreateDecryptorInternal(KeyValue, IVValue, nonce);
            return transform;
        }
        public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
        {
            ICryptoTransform transform = this.CreateEncryptorCore(key, iv, nonce);
            return transform;
        }
        public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
        {
            // The decryptor receives whatever Tag holds at the moment it is built.
            ICryptoTransform transform = this.CreateDecryptorCore(key, iv, nonce, Tag);
            return transform;
        }
        public ICipherStream CreateEncryptorInternal(byte[] key, byte[] iv, byte[] nonceBytes)
        {
            ICipherStream stream = this.CreateEncryptorCore(key, iv, nonceBytes);
            return stream;
        }
        public ICipherStream CreateDecryptorInternal(byte[] key, byte[] iv, byte[] nonceBytes)
        {
            ICipherStream stream = this.CreateDecryptorCore(key, iv, nonceBytes, Tag);
            return stream;
        }
        /// <summary>
        /// LegalTagSizes starts null, so a subclass must assign it before this runs. With a range
        /// of 96..128 in steps of 8, a length of 104 matches on the second candidate, while 100
        /// passes every candidate and returns false.
        /// </summary>
        private bool IsValidTagLength(int length)
        {
            // Scans every legal size from MinSize to MaxSize in SkipSize steps; a SkipSize of 0
            // checks MinSize only.
            for (int index = 0; index < LegalTagSizes.Length; index++)
            {
                KeySizes sizes = LegalTagSizes[index];
                for (int size = sizes.MinSize; size <= sizes.MaxSize; size += sizes.SkipSize)
                {
                    if (size == length)
                    {
                        return true;
                    }
                    if (sizes.SkipSize == 0)
                    {
                        break;
                    }
                }
            }
            return false;
        }
        protected virtual bool IsValidIvLength(int length)
        {
            // Accepts every IV length here; only an override in a subclass lets TrySetIv reject a
            // length.
            bool result = true;
            return result;
        }

        #endregion
        protected byte[] Tag = new byte[0];
        private byte[] nonce = new byte[0];
        /// <summary>
        /// Stays null until a subclass constructor assigns it, and IsValidTagLength reads it on
        /// every tag-length check.
        /// </summary>
        protected KeySizes[] LegalTagSizes = null;
        protected AeadAlgorithmBase()
        {
        }

        /// <summary>
        /// Name of AES-GCM algorithm
        /// </summary>
        public static string AesGcmName = "AES-GCM";
        /// <summary>
        /// Name of CHACHA20-POLY1305 algorithm
        /// </summary>
        public static string ChaCha20PolyName = "CHACHA20-POLY1305";
        /// <summary>
        /// Invalid symmetric algorithm name
        /// </summary>
        public static string ErrorName = "Invalid";
    }
}
