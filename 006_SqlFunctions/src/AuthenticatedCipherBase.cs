/*
 * Holds the associated data, tag and tag size shared by authenticated ciphers, and routes every
 * CreateEncryptor and CreateDecryptor overload to the abstract Core factories. The associated data
 * and tag must be set before a transform is created, because each factory passes the values stored
 * at that moment. Tag sizes are checked against legalTagSizes, which subclasses fill in.
 */
using System.Security.Cryptography;

namespace SqlFunctions
{
    internal abstract class AuthenticatedCipherBase : CipherBase
    {
        /// <summary>
        /// Starts empty, so a decryptor created before SetTag receives a zero-length tag, which
        /// GcmDecryptor rejects at its final block.
        /// </summary>
        protected byte[] tag = new byte[0];
        private byte[] associatedData = new byte[0];
        private int tagSize;
        protected KeySizes[] legalTagSizes = null;
        public abstract IAuthenticatedTransform CreateEncryptorCore(byte[] key, byte[] iv, byte[] associatedData);
        public abstract IAuthenticatedTransform CreateDecryptorCore(byte[] key, byte[] iv, byte[] associatedData, byte[] tag);
        public virtual void SetAssociatedData(byte[] data)
        {
            // A copy is stored, so later changes to the caller's array do not alter it;
            // GetAssociatedData returns the stored array itself.
            this.associatedData = (byte[])data.Clone();
        }
        public virtual byte[] GetAssociatedData()
        {
            byte[] result = this.associatedData;
            return result;
        }
        public virtual void SetTag(byte[] value)
        {
            this.tag = value;
            // The size is derived from the array length: a 16-byte tag sets 128 bits, and a length
            // outside the legal list throws CryptographicException.
            this.SetTagSize(this.tag.Length * 8);
        }
        public virtual byte[] GetTag()
        {
            byte[] result = this.tag;
            return result;
        }
        public virtual int GetTagSize()
        {
            int result = this.tagSize;
            return result;
        }
        /// <summary>
        /// The size is in bits and is stored only if IsLegalTagSize accepts it; otherwise the
        /// previous size stays.
        /// </summary>
        public virtual void SetTagSize(int size)
        {
            bool flag = !this.IsLegalTagSize(size);
            if (flag)
            {
                throw new CryptographicException("Tag length is not valid.");
            }
            this.tagSize = size;
        }
        public override void SetIV(byte[] iv)
        {
            IVValue = (byte[])iv.Clone();
        }

        public override ICryptoTransform CreateEncryptor()
        {
            // A missing key is generated first; the IV is passed as stored.
            bool flag = KeyValue == null;
            if (flag)
            {
                GenerateKey();
            }
            ICryptoTransform result = CreateEncryptorTransform(KeyValue, IVValue, this.associatedData);
            return result;
        }
        public override ICryptoTransform CreateDecryptor()
        {
            // Unlike the parameterless CreateEncryptor, this generates no key when none is set.
            ICryptoTransform result = this.CreateDecryptorTransform(KeyValue, IVValue, this.associatedData);
            return result;
        }
        public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
        {
            // The caller supplies the key and IV, but the stored associated data is still used.
            ICryptoTransform result = this.CreateEncryptorCore(key, iv, this.associatedData);
            return result;
        }
        public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
        {
            // Uses the stored tag, so SetTag must come before this call.
            ICryptoTransform result = this.CreateDecryptorCore(key, iv, this.associatedData, this.tag);
            return result;
        }
        public IAuthenticatedTransform CreateEncryptorTransform(byte[] key, byte[] iv, byte[] associatedData)
        {
            IAuthenticatedTransform result = this.CreateEncryptorCore(key, iv, associatedData);
            return result;
        }
        public IAuthenticatedTransform CreateDecryptorTransform(byte[] key, byte[] iv, byte[] associatedData)
        {
            IAuthenticatedTransform result = this.CreateDecryptorCore(key, iv, associatedData, this.tag);
            return result;
        }
        private bool IsLegalTagSize(int size)
        {
            // Walks each range from MinSize in SkipSize steps. With 96 to 128 in steps of 8, the
            // values 96, 104, 112, 120 and 128 pass while 100 fails. A SkipSize of 0 tests MinSize
            // alone instead of looping forever.
            for(int i = 0; i<this.legalTagSizes.Length; i++)
            {
                KeySizes keySizes = this.legalTagSizes[i];
                int num = keySizes.MinSize;
                while(num<=keySizes.MaxSize)
                {
                    bool flag = num == size;
                    if (flag)
                    {
                        return true;
                    }
                    if (keySizes.SkipSize == 0)
                    {
                        break;
                    }
                    num += keySizes.SkipSize;
                }
            }
            return false;
        }
    }
}
