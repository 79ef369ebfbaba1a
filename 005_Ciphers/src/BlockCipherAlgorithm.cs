/*
 * Configures a block cipher for 128-bit keys and block sizes of 64 bits plus any multiple of 32.
 * The defaults are 64-bit blocks in CBC mode with no padding, and random keys and IVs are sized to
 * match. Encryption and decryption go to two separate transform types, and each one receives the
 * key, IV, mode and padding.
 */
using CryptoBridge = Asn1Codec.CryptoHelper3;
namespace Ciphers
{
	internal class BlockCipherAlgorithm : CipherBase
	{
		public BlockCipherAlgorithm()
		{
			this.LegalKeySizesValue = new System.Security.Cryptography.KeySizes[]
			{
				new System.Security.Cryptography.KeySizes(128, 128, 0)
			} as System.Security.Cryptography.KeySizes[];
			this.LegalBlockSizesValue = new System.Security.Cryptography.KeySizes[]
			{
				new System.Security.Cryptography.KeySizes(64, 2147483615, 32)
			} as System.Security.Cryptography.KeySizes[];
			this.BlockSizeValue = 64;
			this.FeedbackSizeValue = 64;
			this.KeySizeValue = 128;
			this.ModeValue = System.Security.Cryptography.CipherMode.CBC;
			this.PaddingValue = System.Security.Cryptography.PaddingMode.None;
		}

		public override void GenerateKey()
		{
			// 128 / 8 gives a 16-byte key.
			this.SetKeyBytes(CryptoBridge.GenerateRandomBytes(this.KeySizeValue / 8));
		}

		public override void GenerateIV()
		{
			// The IV length follows the current BlockSize, so it is always one full block.
			this.InitVector(CryptoBridge.GenerateRandomBytes(this.BlockSizeValue / 8));
		}

		public override System.Security.Cryptography.ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
		{
			return new ModeCipherState(rgbKey, rgbIV, this.ModeValue, this.PaddingValue) as System.Security.Cryptography.ICryptoTransform;
		}

		public override System.Security.Cryptography.ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
		{
			return new SingleStateCipher(rgbKey, rgbIV, this.ModeValue, this.PaddingValue) as System.Security.Cryptography.ICryptoTransform;
		}
	}
}
