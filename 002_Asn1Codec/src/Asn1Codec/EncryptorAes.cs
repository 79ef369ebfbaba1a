using System.Security.Cryptography;
using Org.BouncyCastle.Crypto.Engines;

namespace Asn1Codec
{
    /// <summary>
    /// Rijndael encryption (AES for 16-byte blocks) in the given mode and padding, with a block
    /// of blockBytes (16, 24 or 32); the feedback size is one block.
    /// </summary>
    internal sealed class EncryptorAes : EngineCipherTransform
    {
        internal EncryptorAes(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int blockBytes) : base(new RijndaelEngine(blockBytes * 8), true, key, iv, mode, padding, blockBytes * 8)
        {
        }
    }
}
