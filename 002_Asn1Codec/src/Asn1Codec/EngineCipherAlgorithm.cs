using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;

namespace Asn1Codec
{
    /// <summary>
    /// Base of the ciphers whose block routine is a BouncyCastle engine: a subclass names its
    /// engine and its legal sizes, and the transforms run that engine in the chosen mode and
    /// padding.
    /// </summary>
    internal abstract class EngineCipherAlgorithm : CipherAlgorithmBase
    {
        /// <summary>A new, uninitialised engine for one transform.</summary>
        protected abstract Org.BouncyCastle.Crypto.IBlockCipher CreateEngine();

        public override void GenerateKey()
        {
            X(CryptoHelper3.GenerateRandomBytes(KeySizeValue / 8));
        }

        public override void GenerateIV()
        {
            // One block: the IV length follows the block size.
            y(CryptoHelper3.GenerateRandomBytes(BlockSizeValue / 8));
        }

        public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
        {
            return new EngineCipherTransform(CreateEngine(), false, rgbKey, rgbIV, ModeValue, PaddingValue, FeedbackSizeValue);
        }

        public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
        {
            return new EngineCipherTransform(CreateEngine(), true, rgbKey, rgbIV, ModeValue, PaddingValue, FeedbackSizeValue);
        }
    }
}
