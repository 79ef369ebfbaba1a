using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
namespace Asn1Codec
{
	/// <summary>
	/// A DES-style cipher with one 64-bit key size and one 64-bit block size. Keys set through
	/// SetKeyBytes are checked against two fixed tables of eight-byte keys.
	/// </summary>
	internal class WeakKeyDes : SymmetricCipherBase
	{
		protected const int KeyBlockLength = 8;
		private static byte[][] weakKeys,semiWeakKeys;

		public WeakKeyDes() {
			LegalKeySizesValue = new KeySizes[]{new KeySizes(64, 64, 0)};
			LegalBlockSizesValue = new KeySizes[] {new KeySizes(64,64,0)};
			BlockSizeValue = 64; FeedbackSizeValue = 64;
			KeySizeValue = 64; ModeValue = CipherMode.CBC;
			// With PaddingMode.None, input must be a whole number of 8-byte blocks.
			PaddingValue = PaddingMode.None;
		}

		public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV) {
			return((ICryptoTransform)new Block8ModeTransform(rgbKey, rgbIV, ModeValue, PaddingValue));
		}
		public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV) {
			return(new Block8KeyedTransform(rgbKey, rgbIV, ModeValue, PaddingValue) as ICryptoTransform);
		}
		/// <summary>
		/// 64 / 8 = 8 random bytes. The key goes through SetKeyBytes, so a random key that matches
		/// a table entry throws instead of being kept.
		/// </summary>
		public override void GenerateKey() {
			SetKeyBytes(CryptoHelper.GenerateRandomBytes(KeySizeValue / 8));
		}
		public override void GenerateIV() {
			// FeedbackSizeValue is 64, so the IV is 8 bytes.
			SetIVBytes(CryptoHelper.GenerateRandomBytes(FeedbackSizeValue / 8));
		}

		/// <summary>
		/// The check runs before the base stores the key, so a rejected key never replaces the
		/// current one.
		/// </summary>
		public override void SetKeyBytes(byte[] rgbKey) {
			ValidateKey(rgbKey, 0);
			base.SetKeyBytes(rgbKey);
		}
		/// <summary>
		/// Compares the first eight bytes at index 0. The key must hold at least 8 bytes, or the
		/// indexing throws.
		/// </summary>
		protected static void ValidateKey(byte[] rgbKey, int offset)
		{
			if(IsSemiWeakKey(rgbKey, 0) || IsWeakKey(rgbKey, 0))
			{ throw new CryptographicException("Invalid key: too weak."); }
		}

		public static bool IsWeakKey(byte[] rgbKey) {
			return(IsWeakKey(rgbKey, 0));
		}

		/// <summary>
		/// Returns true when the eight bytes starting at offset equal any table row, the low-order
		/// parity bit of each byte aside. rgbKey needs at least offset + 8 bytes.
		/// </summary>
		public static bool IsWeakKey(byte[] rgbKey, int offset) {
			int row = 0, column = 0;
			while(row < semiWeakKeys.Length) {
				for(column = 0; column < 8; column++) {
					if((semiWeakKeys[row][column] & 0xFE) != (rgbKey[column + offset] & 0xFE))
						break;
				}

				// The inner loop reaches 8 only when no byte differed, which means a full match.
				if(column == 8)
					return(true);

				row++;
			}

			return(false);
		}

		public static bool IsSemiWeakKey(byte[] rgbKey) {
			return(IsSemiWeakKey(rgbKey, 0));
		}

		public static bool IsSemiWeakKey(byte[] rgbKey, int offset) {
			int row = 0, column = 0;
			while(row < weakKeys.Length) {
				for(column = 0; column < 8; column++) {
					if((weakKeys[row][column] & 0xFE) != (rgbKey[column + offset] & 0xFE))
						break;
				}

				if(column == 8)
					return(true);

				row++;
			}

			return(false);
		}
		/// <summary>
		/// Runs once before first use, so both tables are filled before any key check.
		/// </summary>
		static WeakKeyDes() {
			weakKeys = new byte[][] {
							 new byte[8] {1,1,1,1,1,1,1,1},
							 new byte[8] {0xFE,0xFE,0xFE,0xFE,0xFE,0xFE,0xFE,0xFE},
							 new byte[8] {0x1F,0x1F,0x1F,0x1F,0x0E,0x0E,0x0E,0x0E},
							 new byte[8] {0xE0,0xE0,0xE0,0xE0,0xF1,0xF1,0xF1,0xF1}
						  };
			semiWeakKeys = new byte [][] {
							 new byte[] {0x01,0xFE,0x01,0xFE,0x01,0xFE,0x01,0xFE},
							 new byte[] {0xFE,0x01,0xFE,0x01,0xFE,0x01,0xFE,0x01},
							 new byte[] {0x1F,0xE0,0x1F,0xE0,0x0E,0xF1,0x0E,0xF1},
							 new byte[] {0xE0,0x1F,0xE0,0x1F,0xF1,0x0E,0xF1,0x0E},
							 new byte[] {0x01,0xE0,0x01,0xE0,0x01,0xF1,0x01,0xF1},
							 new byte[] {0xE0,0x01,0xE0,0x01,0xF1,0x01,0xF1,0x01},
							 new byte[] {0x1F,0xFE,0x1F,0xFE,0x0E,0xFE,0x0E,0xFE},
							 new byte[] {0xFE,0x1F,0xFE,0x1F,0xFE,0x0E,0xFE,0x0E},
							 new byte[] {0x01,0x1F,0x01,0x1F,0x01,0x0E,0x01,0x0E},
							 new byte[] {0x1F,0x01,0x1F,0x01,0x0E,0x01,0x0E,0x01},
							 new byte[] {0xE0,0xFE,0xE0,0xFE,0xF1,0xFE,0xF1,0xFE},
							 new byte[] {0xFE,0xE0,0xFE,0xE0,0xFE,0xF1,0xFE,0xF1}
						  };
		}
	}
}
