using System;
using System.Security.Cryptography;
using nsoftware.Sys.Internal.Public;

namespace Ciphers {
	internal sealed partial class FeedbackCipher32: DecryptionModeBase {
		/// <summary>
		/// The base is given an 8-byte block and 8-byte feedback size.
		/// </summary>
		internal FeedbackCipher32(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int rounds): base(iv, 8, 8, mode, padding) {
			keyBuffer = new ResolvedMethod.HashBuffer();
			keyBuffer.Words = new uint[4];
			roundCount = 32;
			TeaCipher2.LoadKeyWords(key, keyBuffer.Words);
			// The caller's round count replaces the default of 32 set above.
			roundCount = rounds;
			CanTransformMultiple = true;
			CanReuse = true;
		}

		protected override void EncryptOrDecryptBlock() {
			// CFB and OFB run the forward cipher to produce keystream even when decrypting, so
			// only other modes use Decipher.
			if (ActiveMode == CipherMode.CFB || ActiveMode == CipherMode.OFB)
				TeaCipher2.Encipher(Block, keyBuffer.Words, roundCount);
			else
				TeaCipher2.Decipher(Block, keyBuffer.Words, roundCount);
		}

	}
}
