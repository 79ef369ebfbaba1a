using System;
using System.Security.Cryptography;
using nsoftware.Sys.Internal.Public;

namespace Ciphers {
	internal sealed partial class CounterCipherWithTime: DecryptionModeBase {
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
			CanTransformMultiple = true;
			CanReuse = true;
		}

		protected override void EncryptOrDecryptBlock() {
			// Feedback modes use EncryptBlock in both directions.
			if (ActiveMode == CipherMode.CFB || ActiveMode == CipherMode.OFB)
				TeaCipher.EncryptBlock(Block, keyWords, roundCount.Value, variant);
			else
				TeaCipher.DecryptBlock(Block, keyWords, roundCount.Value, variant);
		}

	}
}
