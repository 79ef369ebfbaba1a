using System.Security.Cryptography;
using Org.BouncyCastle.Crypto.Engines;

namespace Asn1Codec
{
    /// <summary>
    /// DES encryption in the given mode and padding; the feedback size is one 8-byte block.
    /// </summary>
    internal sealed class DesEncryptor2 : EngineCipherTransform
    {
        internal DesEncryptor2(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base(new DesEngine(), true, key, iv, mode, padding, 64)
        {
        }
    }
}
