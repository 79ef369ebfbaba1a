using System.Security.Cryptography;

namespace Asn1Codec
{
	internal class WideKeyCipher : CipherAlgorithmBase
	{
		public WideKeyCipher()
		{
			// Keys of 1 to 256 bytes. The default key is 128 bits with a 64-bit block.
			LegalKeySizesValue = new KeySizes[1] {new KeySizes(8, 2048, 8)};
			LegalBlockSizesValue = new KeySizes[1] {new KeySizes(8, 2048, 8)};
			BlockSizeValue = 64;
			FeedbackSizeValue = 64;
			KeySizeValue = 128;
			ModeValue = CipherMode.CBC;
			PaddingValue = PaddingMode.None;
		}
		
		public override void GenerateKey()
		{
			X(CryptoHelper3.GenerateRandomBytes(KeySizeValue/8));
		}

		public override void GenerateIV()
		{
			// The IV length follows FeedbackSize (8 bytes), not BlockSize.
			y(CryptoHelper3.GenerateRandomBytes(FeedbackSizeValue/8));
		}

		public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIv)
		{
			return new ConnectionFactoryHelper(rgbKey, rgbIv, ModeValue, PaddingValue);
		}

		public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIv)
		{
			return new EncryptorWide(rgbKey, rgbIv, ModeValue, PaddingValue);
		}
		
		internal sealed class KeyCounter
		{
			internal uint Value;

			internal byte Tag;		
		}
	}
}
