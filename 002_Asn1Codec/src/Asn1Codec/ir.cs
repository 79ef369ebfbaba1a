using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;

namespace Asn1Codec
{
    /// <summary>
    /// Rijndael: blocks and keys of 128, 192 or 256 bits. Defaults are a 128-bit block, a 256-bit
    /// key, CBC and no padding.
    /// </summary>
    internal sealed class ir : EngineCipherAlgorithm
    {
        public ir()
        {
            LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 256, 64) };
            LegalBlockSizesValue = new KeySizes[] { new KeySizes(128, 256, 64) };
            BlockSizeValue = 128;
            FeedbackSizeValue = 128;
            KeySizeValue = 256;
            ModeValue = CipherMode.CBC;
            PaddingValue = PaddingMode.None;
        }

        /// <summary>The engine runs at the block size set when the transform is made.</summary>
        protected override Org.BouncyCastle.Crypto.IBlockCipher CreateEngine()
        {
            return new RijndaelEngine(BlockSizeValue);
        }
    }
}
