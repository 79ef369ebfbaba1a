using System.Security.Cryptography;

namespace Asn1Codec
{
    /// <summary>
    /// Triple DES encryption in the given mode and padding; the feedback size is one 8-byte block.
    /// </summary>
    internal sealed partial class SymmetricEncryptor : EngineCipherTransform
    {
        internal SymmetricEncryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base(new TripleDesBlock(), true, key, iv, mode, padding, 64)
        {
        }
    }
}
