/*
 * Sets up ChaCha20 as a SymmetricAlgorithm with only a 256-bit key and a 512-bit block, and each
 * Create call builds a new transform from the given key and IV plus this object's mode, padding
 * and starting counter.
 */
using System.Security.Cryptography;

namespace SqlFunctions {
	internal class ChaCha20Cipher : CipherBase {
		/// <summary>
		/// Starting block counter for every transform; nothing in this class assigns it, so it
		/// stays 0.
		/// </summary>
		private long initialCounter = 0L;

		public ChaCha20Cipher() {
			this.LegalKeySizesValue = new KeySizes[]
			{
				new KeySizes(256, 256, 0)
			};
			this.LegalBlockSizesValue = new KeySizes[]
			{
				new KeySizes(512, 512, 0)
			};
			BlockSizeValue = 512;
			FeedbackSizeValue = 512;
			KeySizeValue = 256;
			ModeValue = CipherMode.CBC;
			PaddingValue = PaddingMode.None;
		}

		public override byte[] IV {
			get {
				byte[] iv = GetIVValue();
				return iv;
			}
			set {
				SetIVValue(value);
			}
		}

		public override void SetIVValue(byte[] iv) {
			// Stores a clone so later changes to the caller's array leave this IV alone.
			IVValue = (byte[])iv.Clone();
		}

		public override byte[] GetIVValue() {
			byte[] iVValue = IVValue;
			return iVValue;
		}

		public override void GenerateKey() {
			Te(CryptoUtil.GenerateRandomBytes(KeySizeValue / 8));
		}

		/// <summary>
		/// Makes a 12-byte IV, since InitState only loads a nonce
		/// of 12 or 8 bytes.
		/// </summary>
		public override void GenerateIV() {
			SetIVValue(CryptoUtil.GenerateRandomBytes(12));
		}

		public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv) {
			ICryptoTransform result = new ChaCha20Decryptor(key, iv, ModeValue, PaddingValue, initialCounter);
			return result;
		}

		public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv) {
			ICryptoTransform result = new ChaCha20Encryptor(key, iv, ModeValue, PaddingValue, initialCounter);
			return result;
		}
	}
}
