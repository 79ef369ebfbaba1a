using System.Security.Cryptography;
namespace kwo170n
{
	/// <summary>
	/// Two- or three-key cipher on 8-byte blocks; key length 16 or 24 bytes.
	/// </summary>
	internal class RRg : EZp
	{
		public RRg()
		{
			this.LegalKeySizesValue = new KeySizes[]
			{
				new KeySizes(128, 192, 64)
			};
			base.KeySizeValue = 128;
		}
		public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
		{
			return new RRS(key, iv, base.ModeValue, base.PaddingValue) as ICryptoTransform;
		}
		public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
		{
			return new RRd(key, iv, base.ModeValue, base.PaddingValue);
		}
		public override void Gx(byte[] key)
		{
			// Each 8-byte subkey is passed through EZp.w after the base call stores the key; the
			// third only exists for a 24-byte key.
			base.Gx(key);
			EZp.w(this.KeyValue, 0);
			EZp.w(this.KeyValue, 8);
			bool twoKeys = this.KeyValue.Length != 24;
			if (!twoKeys)
			{
				EZp.w(this.KeyValue, 16);
			}
		}
	}
}
