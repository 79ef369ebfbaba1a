using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;

namespace Asn1Codec
{
    /// <summary>
    /// IDEA: 64-bit block, 128-bit key.
    /// </summary>
    internal sealed class lr : EngineCipherAlgorithm
    {
        public lr()
        {
            LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 128, 0) };
            LegalBlockSizesValue = new KeySizes[] { new KeySizes(64, 64, 0) };
            BlockSizeValue = 64;
            FeedbackSizeValue = 64;
            KeySizeValue = 128;
            ModeValue = CipherMode.CBC;
            PaddingValue = PaddingMode.None;
        }

        protected override Org.BouncyCastle.Crypto.IBlockCipher CreateEngine()
        {
            return new IdeaEngine();
        }
    }
}
