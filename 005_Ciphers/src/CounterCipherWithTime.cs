using System;
using System.Security.Cryptography;
using nsoftware.Sys.Internal.Public;

namespace Ciphers {
	internal sealed partial class CounterCipherWithTime: Asn1Codec.DecryptModeBase {
		/// <summary>
		/// Round count and variant must equal those used for encryption or the output will not
		/// match.
		/// </summary>
		internal CounterCipherWithTime(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int rounds, int variantValue): base(iv, 8, 8, mode, padding) {
			keyWords = new uint[4];
			roundCount.Value = 32;
			variant = 0;
			TeaCipher.LoadKeyWords(key, keyWords);
			roundCount.Value = rounds;
			variant = variantValue;
			ato = true;
			atp = true;
		}

		protected override void C() {
			// Feedback modes use EncryptBlock in both directions.
			if (atu == CipherMode.CFB || atu == CipherMode.OFB)
				TeaCipher.EncryptBlock(ats, keyWords, roundCount.Value, variant);
			else
				TeaCipher.DecryptBlock(ats, keyWords, roundCount.Value, variant);
		}

	}
}
