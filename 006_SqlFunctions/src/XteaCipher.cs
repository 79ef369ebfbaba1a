using System.Security.Cryptography;

namespace SqlFunctions
{
	/// <summary>
	///      * XTEA symmetric block cipher with 128 bit key and 64 bit block.
	/// </summary>
	
	internal class XteaCipher:SymmetricCipherBase
	{
		private int rounds = 0;
		
		public XteaCipher()
		{
			// Size limits
			LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 128, 000) };

			// Size limits
			LegalBlockSizesValue = new KeySizes[] { new KeySizes(64, 64, 000) };

			// The round count given to the transforms is 64, not the transforms' own default of
			// 32.
			rounds = 64; // number of rounds
			BlockSizeValue = 64;
			FeedbackSizeValue = 64;
			KeySizeValue = 128;
			// CBC with no padding by default, so input must be a multiple of 8 bytes.
			ModeValue = CipherMode.CBC;
			PaddingValue = PaddingMode.None;

		}
		
		public override void GenerateKey()
		{
			SetKey(CryptoHelper.GenerateRandomBytes(KeySizeValue / 8));
		}
		
		/// <summary>
		/// Feedback size is 64 bits, so the IV is 8 bytes.
		/// </summary>
		public override void GenerateIV()
		{
			// IV length follows the feedback size
			SetIV(CryptoHelper.GenerateRandomBytes(FeedbackSizeValue / 8));
		}
		
		public override ICryptoTransform CreateDecryptor(byte[] c, byte[] e)
		{
			ICryptoTransform i = new XteaDecryptor(c, e, ModeValue, PaddingValue, rounds);
			return i;
		}
		
		public override ICryptoTransform CreateEncryptor(byte[] c, byte[] e)
		{
			ICryptoTransform i = new XteaEncryptor(c, e, ModeValue, PaddingValue, rounds);
			return i;
		}
	}
}
