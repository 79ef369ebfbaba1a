using System.Security.Cryptography;

namespace Ciphers {
	internal sealed partial class CounterCipher: Asn1Codec.EncryptModeBase {
		/// <summary>
		/// Round count and variant are first reset, then replaced with the caller's values after
		/// the key words load.
		/// </summary>
		internal CounterCipher(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int rounds, int variantValue): base(iv, 8, 8, mode, padding) {
			keyWords = new uint[4];
			roundCount = 32;
			variant.Value = 0;
			TeaCipher.LoadKeyWords(key, keyWords);
			roundCount = rounds;
			variant.Value = variantValue;
			ato = true;
			atp = true;
		}

		/// <summary>
		/// Variant selects how TeaCipher processes the block; it must match the decrypting side.
		/// </summary>
		protected override void I() => TeaCipher.EncryptBlock(ats, keyWords, roundCount, variant.Value);
	}
}
