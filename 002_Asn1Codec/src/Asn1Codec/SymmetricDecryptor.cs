using System.Security.Cryptography;

namespace Asn1Codec
{
    /// <summary>
    /// Triple DES decryption in the given mode and padding; the feedback size is one 8-byte block.
    /// </summary>
    internal sealed class SymmetricDecryptor : EngineCipherTransform
    {
        internal SymmetricDecryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base(new TripleDesBlock(), false, key, iv, mode, padding, 64)
        {
        }
    }
}
