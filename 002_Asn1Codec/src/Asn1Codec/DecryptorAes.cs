using System.Security.Cryptography;
using Org.BouncyCastle.Crypto.Engines;

namespace Asn1Codec
{
    /// <summary>Rijndael decryption, as EncryptorAes encrypts.</summary>
    internal sealed class DecryptorAes : EngineCipherTransform
    {
        internal DecryptorAes(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int blockBytes) : base(new RijndaelEngine(blockBytes * 8), false, key, iv, mode, padding, blockBytes * 8)
        {
        }
    }
}
