using System.Security.Cryptography;

namespace Asn1Codec
{
    /// <summary>
    /// ChaCha20 decryption: the keystream XOR of ChaChaEncryptor, which undoes itself.
    /// </summary>
    internal sealed class ChaChaDecryptor : ChaChaEncryptor
    {
        internal ChaChaDecryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, long counter) : base(key, iv, mode, padding, counter)
        {
        }
    }
}
