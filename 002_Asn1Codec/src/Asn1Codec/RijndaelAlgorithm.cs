using System.Security.Cryptography;

namespace Asn1Codec
{
	/// <summary>
	/// AES form of Rijndael: block size fixed at 128 bits, keys from 128 to 256 bits in 8-bit
	/// steps.
	/// </summary>
	internal class RijndaelAlgorithm : CipherAlgorithmBase
	{
		public RijndaelAlgorithm()
		{
			RijndaelAlgorithm algorithm = this;
			KeySizes[] array = new KeySizes[]
			{
				new KeySizes(128, 256, 8)
			};
			algorithm.LegalKeySizesValue = array;
			RijndaelAlgorithm algorithm2 = this;
			array = new KeySizes[]
			{
				new KeySizes(128, 128, 0)
			};
			algorithm2.LegalBlockSizesValue = array;
			base.BlockSizeValue = 128;
			base.FeedbackSizeValue = 128;
			base.KeySizeValue = 256;
			ModeValue = CipherMode.CBC;
			// No padding by default, so input must be a whole number of 16-byte blocks unless the
			// caller changes the mode.
			PaddingValue = PaddingMode.None;
		}

		public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
		{
			AesDecryptor decryptor = new AesDecryptor(key, iv, ModeValue, PaddingValue);
			return decryptor as ICryptoTransform;
		}

		public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
		{
			AesEncryptor encryptor = new AesEncryptor(key, iv, ModeValue, PaddingValue);
			return (ICryptoTransform)encryptor;
		}

		public override void GenerateKey()
		{
			// Key length follows the current key size, 32 bytes at the 256-bit default.
			this.ApplyKey(CryptoHelper3.GenerateRandomBytes(base.KeySizeValue / 8));
		}

		public override void GenerateIV()
		{
			// IV length comes from the feedback size, 16 bytes, matching the block size.
			this.y(CryptoHelper3.GenerateRandomBytes(base.FeedbackSizeValue / 8));
		}

		public override void ApplyKey(byte[] key)
		{
			base.ApplyKey(key);
		}
	}
}
