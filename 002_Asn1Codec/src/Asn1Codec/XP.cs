using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;

namespace Asn1Codec
{
    /// <summary>
    /// CAST-128 (CAST5, RFC 2144): 64-bit block, keys of 40 to 128 bits.
    /// </summary>
    internal sealed class XP : EngineCipherAlgorithm
    {
        public XP()
        {
            LegalKeySizesValue = new KeySizes[] { new KeySizes(40, 128, 8) };
            LegalBlockSizesValue = new KeySizes[] { new KeySizes(64, 64, 0) };
            BlockSizeValue = 64;
            FeedbackSizeValue = 64;
            KeySizeValue = 128;
            ModeValue = CipherMode.CBC;
            PaddingValue = PaddingMode.None;
        }

        protected override Org.BouncyCastle.Crypto.IBlockCipher CreateEngine()
        {
            return new Cast5Engine();
        }
    }
}
