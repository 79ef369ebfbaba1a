using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;

namespace Asn1Codec
{
    /// <summary>
    /// Twofish: 128-bit block, keys of 128, 192 or 256 bits.
    /// </summary>
    internal sealed class TwofishEngineAlgorithm : EngineCipherAlgorithm
    {
        public TwofishEngineAlgorithm()
        {
            LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 256, 64) };
            LegalBlockSizesValue = new KeySizes[] { new KeySizes(128, 128, 0) };
            BlockSizeValue = 128;
            FeedbackSizeValue = 128;
            KeySizeValue = 256;
            ModeValue = CipherMode.CBC;
            PaddingValue = PaddingMode.None;
        }

        protected override Org.BouncyCastle.Crypto.IBlockCipher CreateEngine()
        {
            return new TwofishEngine();
        }
    }
}
