using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;

namespace Asn1Codec
{
    /// <summary>
    /// Blowfish: 64-bit block, keys of up to 448 bits.
    /// </summary>
    internal sealed class XC : EngineCipherAlgorithm
    {
        public XC()
        {
            LegalKeySizesValue = new KeySizes[] { new KeySizes(1, 448, 1) };
            LegalBlockSizesValue = new KeySizes[] { new KeySizes(64, 64, 0) };
            BlockSizeValue = 64;
            FeedbackSizeValue = 64;
            KeySizeValue = 128;
            ModeValue = CipherMode.CBC;
            PaddingValue = PaddingMode.None;
        }

        protected override IBlockCipher CreateEngine()
        {
            return new BlowfishEngine();
        }
    }
}
