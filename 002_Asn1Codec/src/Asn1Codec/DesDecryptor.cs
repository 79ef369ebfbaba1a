using System.Security.Cryptography;
using Org.BouncyCastle.Crypto.Engines;

namespace Asn1Codec
{
    /// <summary>
    /// DES decryption in the given mode and padding; the feedback size is one 8-byte block.
    /// </summary>
    internal sealed class DesDecryptor : EngineCipherTransform
    {
        internal DesDecryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base(new DesEngine(), false, key, iv, mode, padding, 64)
        {
        }
    }
}
