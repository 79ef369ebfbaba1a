using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;

namespace Asn1Codec
{
    /// <summary>
    /// RC2 (RFC 2268): 64-bit block, keys of 40 to 128 bits.
    /// </summary>
    internal sealed class Rc2Algorithm2 : EngineCipherAlgorithm
    {
        public Rc2Algorithm2()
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
            return new RC2Engine();
        }
    }
}
