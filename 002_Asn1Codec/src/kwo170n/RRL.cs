using System.Security.Cryptography;
namespace kwo170n
{
	/// <summary>
	/// Cipher on 128-bit blocks with keys from 16 to 32 bytes in 1-byte steps; defaults to a
	/// 32-byte key, CBC and no padding, so input must be whole blocks.
	/// </summary>
	internal class RRL : Eug
	{
		public RRL()
		{
			this.LegalKeySizesValue = new KeySizes[]
			{
				new KeySizes(128, 256, 8)
			};
			this.LegalBlockSizesValue = new KeySizes[]
			{
				new KeySizes(128, 128, 0)
			};
			base.BlockSizeValue = 128;
			base.FeedbackSizeValue = 128;
			base.KeySizeValue = 256;
			base.ModeValue = CipherMode.CBC;
			base.PaddingValue = PaddingMode.None;
		}
		public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
		{
			return new RRp(key, iv, base.ModeValue, base.PaddingValue) as ICryptoTransform;
		}
		public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
		{
			return new RRH(key, iv, base.ModeValue, base.PaddingValue);
		}
		public override void GenerateKey()
		{
			// Key and IV come from EZd.yR in bytes, so bit sizes are divided by 8.
			this.Gx(EZd.yR(base.KeySizeValue / 8));
		}
		public override void GenerateIV()
		{
			this.Gl(EZd.yR(base.FeedbackSizeValue / 8));
		}
		public override void Gx(byte[] key)
		{
			base.Gx(key);
		}
	}
}
