/*
 * SymmetricAlgorithm with a fixed 256-bit key and 512-bit block and feedback size, defaulting to
 * CBC with no padding. It creates WideEncryptor or WideDecryptor transforms, passing the current
 * mode, padding and a counter that nothing here assigns, so the counter is always zero. The IV
 * property routes through SetIV and GetIV, so both paths share the clone-on-set behaviour.
 */
using System.Security.Cryptography;

namespace SqlFunctions
{
	internal sealed class WideRijndael : SymmetricCipherBase
	{
		private long counter;

		public WideRijndael()
		{
			base.LegalKeySizesValue = new KeySizes[]
			{
				new KeySizes(256, 256, 0)
			};
			base.LegalBlockSizesValue = new KeySizes[]
			{
				new KeySizes(512, 512, 0)
			};
			base.BlockSizeValue = 512;
			base.FeedbackSizeValue = 512;
			base.KeySizeValue = 256;
			base.ModeValue = CipherMode.CBC;
			base.PaddingValue = PaddingMode.None;
		}

		public override byte[] IV
		{
			get
			{
				return this.GetIV();
			}
			set
			{
				this.SetIV(value);
			}
		}

		public override void SetIV(byte[] iv)
		{
			// Cloning on set means later changes to the caller's array do not reach the stored IV.
			// GetIV returns the stored array itself.
			this.IVValue = (byte[])iv.Clone();
		}

		public override byte[] GetIV()
		{
			return this.IVValue;
		}

		public override void GenerateKey()
		{
			this.SetKey(CryptoHelper.GenerateRandomBytes(this.KeySizeValue / 8));
		}

		public override void GenerateIV()
		{
			// FeedbackSizeValue is 512 bits, so the generated IV is 64 bytes.
			this.SetIV(CryptoHelper.GenerateRandomBytes(this.FeedbackSizeValue / 8));
		}

		public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
		{
			// The key and IV arguments go straight to the transform, not through the algorithm's
			// stored Key and IV.
			return new WideDecryptor(rgbKey, rgbIV, this.ModeValue, this.PaddingValue, this.counter);
		}

		public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
		{
			return new WideEncryptor(rgbKey, rgbIV, this.ModeValue, this.PaddingValue, this.counter);
		}
	}
}
