using System.Security.Cryptography;

namespace Asn1Codec {
	internal class WeakKeyDesAlgorithm : CipherAlgorithmBase {
		#region Constants
		protected const int WeakKeyLength = 8;
		#endregion

		#region Private class members
		private static byte[][] WeakKeys;
		private static byte[][] SemiWeakKeys;
		#endregion

		/// <summary>
		/// Basic constructor.
		/// </summary>
		public WeakKeyDesAlgorithm() {
			LegalKeySizesValue = new KeySizes[] {new KeySizes(64, 64, 0)};
			LegalBlockSizesValue = new KeySizes[] {new KeySizes(64, 64, 0)};

			BlockSizeValue = 64;
			FeedbackSizeValue = 64;
			KeySizeValue = 64;

			ModeValue = CipherMode.CBC;
			// With no padding, input to the transforms must already be a multiple of the 8-byte
			// block.
			PaddingValue = PaddingMode.None;
		}

		/// <summary>
		/// Returns a symmetric decryptor object.
		/// </summary>
		/// <param name="key">Secret key used for the symmetric algorithm.</param>
		/// <param name="iv">Initialization vector used for the symmetric algorithm.</param>
		/// <returns>A symmetric decryptor object.</returns>
		public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv) {
			var transform = new Block8ModeTransform(key, iv, ModeValue, PaddingValue);
			return transform as ICryptoTransform;
		}

		/// <summary>
		/// Returns a symmetric encryptor object.
		/// </summary>
		/// <param name="key">Secret key used for the symmetric algorithm.</param>
		/// <param name="iv">Initialization vector used for the symmetric algorithm.</param>
		/// <returns>A symmetric encryptor object.</returns>
		public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv) {
			var transform = new Block8KeyedTransform(key, iv, ModeValue, PaddingValue);
			return transform as ICryptoTransform;
		}

		/// <summary>
		/// Generates a random symmetric key.
		/// </summary>
		public override void GenerateKey() {
			// KeySizeValue is 64, so this requests 64 / 8 = 8 bytes, the length the weak-key
			// tables compare.
			this.SetKey(CryptoHelper3.GenerateRandomBytes(KeySizeValue / 8));
		}

		/// <summary>
		/// Generates a random initialization vector.
		/// </summary>
		public override void GenerateIV() {
			// FeedbackSizeValue is 64, giving an 8-byte IV that matches the 64-bit block size.
			this.y(CryptoHelper3.GenerateRandomBytes(FeedbackSizeValue / 8));
		}

		/// <summary>
		/// Sets the secret key for the symmetric algorithm after rejecting weak keys.
		/// </summary>
		public override void SetKey(byte[] key) {
			// Validation runs before the base call, so a rejected key never replaces the current
			// one.
			ValidateWeakKey(key, 0);
			base.SetKey(key); // set the parent key
		}

		#region Private members
		protected static void ValidateWeakKey(byte[] key, int offset) {
			if (MatchesWeakKey(key, offset) || MatchesSemiWeakKey(key, offset)) {
				throw new CryptographicException("Invalid key: too weak.");
			}
		}

		/// <summary>
		/// Checks if the key is a semi-weak key.
		/// </summary>
		/// <param name="key">The key to check.</param>
		/// <returns>True if a semi-weak key, false otherwise.</returns>
		public static bool IsSemiWeakKey(byte[] key) {
			return MatchesSemiWeakKey(key, 0);
		}

		/// <summary>
		/// Checks if the specified key is semi-weak.
		/// </summary>
		/// <param name="key">The key to check.</param>
		/// <param name="offset">The beginning of the key.</param>
		/// <returns>True if the specified key is semi-weak, false otherwise.</returns>
		public static bool MatchesSemiWeakKey(byte[] key, int offset) {
			var j = 0;
			var l = 0;
			// Compares the first 8 bytes of the key against each table entry, ignoring the
			// low-order parity bit of each byte; a key shorter than offset + 8 throws
			// IndexOutOfRangeException rather than returning false.
			for (j = 0; j < SemiWeakKeys.Length; j++) {
				// check for the current semi-weak key
				for (l = 0; l < 8; l++) {
					// stop at the first byte that differs
					if ((SemiWeakKeys[j][l] & 0xFE) != (key[l + offset] & 0xFE))
						break;
				}
				// if a semi-weak key is found, return true
				if (l == 8)
					return true;
			}
			// no semi-weak keys were found
			return false;
		}

		/// <summary>
		/// Checks if the key is a weak key.
		/// </summary>
		/// <param name="key">The key to check.</param>
		/// <returns>True if a weak key, false otherwise.</returns>
		public static bool IsWeakKey(byte[] key) {
			return MatchesWeakKey(key, 0);
		}

		/// <summary>
		/// Checks if the specified key is weak.
		/// </summary>
		/// <param name="key">The key to check.</param>
		/// <param name="offset">The beginning of the key.</param>
		/// <returns>True if the specified key is weak, false otherwise.</returns>
		public static bool MatchesWeakKey(byte[] key, int offset) {
			var j = 0;
			var l = 0;
			// Compares 8 bytes starting at offset, ignoring the low-order parity bit of each
			// byte.
			for (j = 0; j < WeakKeys.Length; j++) {
				// check for the current weak key
				for (l = 0; l < 8; l++) {
					// stop at the first byte that differs
					if ((WeakKeys[j][l] & 0xFE) != (key[l + offset] & 0xFE))
						break;
				}
				// if a weak key is found, return true
				if (l == 8)
					return true;
			}
			// no weak keys were found
			return false;
		}
		#endregion

		#region Static initializer
		/// <summary>
		/// Initializes the static class properties.
		/// </summary>
		static WeakKeyDesAlgorithm() {
			// Each entry is exactly 8 bytes because the matchers read indices 0 to 7 of every row.
			WeakKeys = new byte[][]
			{
				new byte[] {0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01},
				new byte[] {0xFE, 0xFE, 0xFE, 0xFE, 0xFE, 0xFE, 0xFE, 0xFE},
				new byte[] {0x1F, 0x1F, 0x1F, 0x1F, 0x0E, 0x0E, 0x0E, 0x0E},
				new byte[] {0xE0, 0xE0, 0xE0, 0xE0, 0xF1, 0xF1, 0xF1, 0xF1}
			};
			SemiWeakKeys = new byte[][]
			{
				new byte[] {0x01, 0xFE, 0x01, 0xFE, 0x01, 0xFE, 0x01, 0xFE},
				new byte[] {0xFE, 0x01, 0xFE, 0x01, 0xFE, 0x01, 0xFE, 0x01},
				new byte[] {0x1F, 0xE0, 0x1F, 0xE0, 0x0E, 0xF1, 0x0E, 0xF1},
				new byte[] {0xE0, 0x1F, 0xE0, 0x1F, 0xF1, 0x0E, 0xF1, 0x0E},
				new byte[] {0x01, 0xE0, 0x01, 0xE0, 0x01, 0xF1, 0x01, 0xF1},
				new byte[] {0xE0, 0x01, 0xE0, 0x01, 0xF1, 0x01, 0xF1, 0x01},
				new byte[] {0x1F, 0xFE, 0x1F, 0xFE, 0x0E, 0xFE, 0x0E, 0xFE},
				new byte[] {0xFE, 0x1F, 0xFE, 0x1F, 0xFE, 0x0E, 0xFE, 0x0E},
				new byte[] {0x01, 0x1F, 0x01, 0x1F, 0x01, 0x0E, 0x01, 0x0E},
				new byte[] {0x1F, 0x01, 0x1F, 0x01, 0x0E, 0x01, 0x0E, 0x01},
				new byte[] {0xE0, 0xFE, 0xE0, 0xFE, 0xF1, 0xFE, 0xF1, 0xFE},
				new byte[] {0xFE, 0xE0, 0xFE, 0xE0, 0xFE, 0xF1, 0xFE, 0xF1},
			};
		}
		#endregion
	}
}
