using System.Security.Cryptography;

namespace Asn1Codec
{
	internal class SmallKeyCipher : CipherAlgorithmBase
	{
		public SmallKeyCipher()
		{
			// RC2 (RFC 2268) with keys of 1 to 16 bytes in 8-bit steps. The block is fixed at 64 bits.
			LegalKeySizesValue = new KeySizes[1] {new KeySizes(8, 128, 8)};
			LegalBlockSizesValue = new KeySizes[1] {new KeySizes(64, 64, 0)};
			BlockSizeValue = 64;
			FeedbackSizeValue = 64;
			KeySizeValue = 64;
			ModeValue = CipherMode.CBC;
			// No padding, so callers must pass whole 8-byte blocks.
			PaddingValue = PaddingMode.None;
		}

		public override void GenerateKey()
		{
			// Uses the current key size, so set KeySize first when a key length other than the
			// 64-bit default is wanted.
			X(CryptoHelper3.GenerateRandomBytes(KeySizeValue/8));
		}

		public override void GenerateIV()
		{
			y(CryptoHelper3.GenerateRandomBytes(FeedbackSizeValue/8));
		}

		public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIv)
		{
			return new EngineCipherTransform(new Org.BouncyCastle.Crypto.Engines.RC2Engine(), false, rgbKey, rgbIv, ModeValue, PaddingValue, FeedbackSizeValue);
		}

		public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIv)
		{
			return new EngineCipherTransform(new Org.BouncyCastle.Crypto.Engines.RC2Engine(), true, rgbKey, rgbIv, ModeValue, PaddingValue, FeedbackSizeValue);
		}
	}
}
