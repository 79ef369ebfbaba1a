/*
 * Gives block ciphers a SymmetricAlgorithm base. Its virtual read and write methods wrap the
 * inherited size, key and IV properties, and its Mode setter lets CBC, ECB, OFB, CFB and CTS skip
 * the base setter.
 */
using System.Security.Cryptography;

namespace Ciphers
{
    internal abstract class CipherBase : SymmetricAlgorithm
    {
        internal byte[] ScratchBuffer;
        internal int ChunkSize;
        internal int ChunkCount;

        public virtual int ReadBlockSize()
        {
            return BlockSize;
        }

        public virtual void WriteKeySize(int size)
        {
            KeySize = size;
        }

        public virtual int ReadKeySize()
        {
            return KeySize;
        }

        public virtual void WriteFeedbackSize(int size)
        {
            FeedbackSize = size;
        }

        public virtual int ReadFeedbackSize()
        {
            return FeedbackSize;
        }

        public virtual void WriteBlockSize(int size)
        {
            BlockSize = size;
        }

        public virtual byte[] InitVector()
        {
            return IV;
        }

        /// <summary>
        /// Stores a clone of iv, so later edits to the caller's array do not change this cipher's
        /// IV; a null argument throws.
        /// </summary>
        public virtual void InitVector(byte[] iv)
        {
            IV = (byte[])iv.Clone();
        }

        public virtual byte[] GetKeyBytes()
        {
            return Key;
        }

        public virtual void SetKeyBytes(byte[] key)
        {
            Key = (byte[])key.Clone();
        }

        public override CipherMode Mode
        {
            get
            {
                return base.Mode;
            }
            set
            {
                // In CipherMode's order, CBC, ECB, OFB and CFB fall inside this range. These four
                // and CTS are written straight to ModeValue, while any other value goes through
                // base.Mode first.
                bool supported = value == CipherMode.CTS || (value >= CipherMode.CBC && value <= CipherMode.CFB);
                if (!supported)
                {
                    base.Mode = value;
                }
                ModeValue = value;
            }
        }

        protected CipherBase()
        {
        }
    }
}
