using System.Security.Cryptography;

namespace Asn1Codec
{
	internal partial class AesCipher : CipherAlgorithmBase
	{
		public AesCipher()
		{
			LegalKeySizesValue = new KeySizes[1]
			 {
				  new KeySizes(128, 256, 64)
			 };
			// Allows 128, 192 or 256-bit blocks, unlike the fixed 128-bit block of standard AES.
			// The default block is 128 bits.
			LegalBlockSizesValue = new KeySizes[1]
			 {
				  new KeySizes(128, 256, 64)
			 };
			BlockSizeValue = 128;
			FeedbackSizeValue = 128;
			KeySizeValue = 256;
			ModeValue = CipherMode.CBC;
			PaddingValue = PaddingMode.None;
		}

		public override void GenerateKey()
		{
			// The default key is 256 bits, so the key is 32 bytes unless KeySize is changed.
			X(CryptoHelper3.GenerateRandomBytes(KeySizeValue/8));
		}

		public override void GenerateIV()
		{
			y(CryptoHelper3.GenerateRandomBytes(FeedbackSizeValue/8));
		}

		public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIv)
		{
			// The block length is passed in bytes, for example 128/8 = 16. A BlockSize set later
			// applies to transforms created after it.
			ICryptoTransform decryptor = new DecryptorAes(rgbKey, rgbIv, ModeValue, PaddingValue, BlockSizeValue/8);
			return decryptor;
		}

		public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIv)
		{
			return new EncryptorAes(rgbKey, rgbIv, ModeValue, PaddingValue, BlockSizeValue/8);
		}
	}
}
