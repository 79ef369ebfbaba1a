/*
 * Sets up a symmetric block cipher with 40–128-bit keys in 8-bit steps and a fixed 64-bit block,
 * defaulting to CBC with no padding. Encryptor and decryptor each take the current mode and
 * padding, and random keys and IVs come from CryptoHelper.
 */
using System.Security.Cryptography;

namespace Asn1Codec
{
	internal class Rc2Cipher : SymmetricCipherBase
	{
		protected const int BufferSize = 16;

		internal static byte[] SharedBuffer;

		public Rc2Cipher()
		{
			base.LegalKeySizesValue = new KeySizes[]
			{
				new KeySizes(40, 128, 8)
			};
			base.LegalBlockSizesValue = new KeySizes[]
			{
				new KeySizes(64, 64, 0)
			};
			this.BlockSizeValue = 64;
			this.FeedbackSizeValue = 64;
			this.KeySizeValue = 128;
			this.ModeValue = CipherMode.CBC;
			this.PaddingValue = PaddingMode.None;
		}

		public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
		{
			return new Block8PaddedTransform(key, iv, this.ModeValue, this.PaddingValue);
		}

		public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
		{
			return new Block8Transform(key, iv, this.ModeValue, this.PaddingValue);
		}

		public override void GenerateKey()
		{
			// With the default 128-bit key size this asks for 16 random bytes.
			this.SetKeyBytes(CryptoHelper.GenerateRandomBytes(this.KeySizeValue / 8));
		}

		public override void GenerateIV()
		{
			// IV length follows the 64-bit feedback size, giving 8 bytes.
			this.SetIVBytes(CryptoHelper.GenerateRandomBytes(this.FeedbackSizeValue / 8));
		}

		public override void SetKeyBytes(byte[] rgbKey)
		{
			base.SetKeyBytes(rgbKey);
		}
	}
}
