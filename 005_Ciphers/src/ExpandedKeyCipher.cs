using System.Security.Cryptography;
using nsoftware.Sys.Internal.Public;

namespace Ciphers {
	internal sealed partial class ExpandedKeyCipher: DecryptionModeBase {
		/// <summary>
		/// Same key layout as DualKeyCipher: two 8-byte parts, plus an optional third.
		/// </summary>
		internal ExpandedKeyCipher(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding): base(iv, 8, 8, mode, padding) {
			thirdKeyTable = new ResponseWriter.WordTable();
			firstKey = new uint[32];
			secondKey = new uint[32];
			thirdKeyTable.Words = new uint[32];
			TeaBlockOps.ExpandKey(key, 0, firstKey);
			TeaBlockOps.ExpandKey(key, 8, secondKey);
			// With a 16-byte key the third table shares the first schedule's array rather than a
			// copy.
			if (key.Length == 24) {
				thirdKeyTable.Words = new uint[32];
				TeaBlockOps.ExpandKey(key, 16, thirdKeyTable.Words);
			} else
				thirdKeyTable.Words = firstKey;
			CanTransformMultiple = true;
			CanReuse = true;
		}

		protected override void EncryptOrDecryptBlock() {
			// Feedback modes need the forward transform on both sides; the others invert it.
			if (ActiveMode == CipherMode.CFB || ActiveMode == CipherMode.OFB)
				TeaBlockCipher.EncipherBlocks(Block, firstKey, secondKey, thirdKeyTable.Words);
			else
				TeaBlockCipher.DecipherBlocks(Block, firstKey, secondKey, thirdKeyTable.Words);
		}
	}
}
