using System.Security.Cryptography;

namespace Asn1Codec
{
    /// <summary>
    /// RC4 decryption: the keystream XOR of EncryptorWide, which undoes itself.
    /// </summary>
    internal partial class ConnectionFactoryHelper : EncryptorWide
    {
        internal ConnectionFactoryHelper(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base(key, iv, mode, padding)
        {
        }
    }
}
