using System.Security.Cryptography;

namespace Asn1Codec
{
    /// <summary>
    /// Base of the managed symmetric ciphers: a SymmetricAlgorithm whose key and IV are set
    /// through virtual setters that keep a copy of the caller's array.
    /// </summary>
    internal abstract partial class CipherAlgorithmBase : SymmetricAlgorithm
    {
        public virtual void SetKey(byte[] value)
        {
            this.ApplyKey(value);
        }

        /// <summary>Stores a copy; the Key setter rejects lengths outside LegalKeySizes.</summary>
        public virtual void ApplyKey(byte[] value)
        {
            this.Key = (byte[])value.Clone();
        }

        /// <summary>Stores a copy; the IV setter rejects lengths other than the block size.</summary>
        public virtual void SetIV(byte[] value)
        {
            this.IV = (byte[])value.Clone();
        }

        protected CipherAlgorithmBase()
        {
        }
    }
}
