using System.Security.Cryptography;
using nsoftware.Sys.Internal.Public;

namespace Ciphers {
	internal sealed partial class WideStateModeCipher: DecryptionModeBase {
		/// <summary>
		/// Schedule sizes match WideStateCipher so both sides expand the key alike.
		/// </summary>
		internal WideStateModeCipher(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding): base(iv, 16, 16, mode, padding) {
			subKeyTable = new DeflateBlockWriter.ChecksumTable();
			subKeyTable.Values = new uint[40];
			sBoxes = new uint[1024];
			TwofishImpl.ExpandKey(key, subKeyTable.Values, sBoxes);
			CanTransformMultiple = true;
			CanReuse = true;
		}

		protected override void EncryptOrDecryptBlock() {
			// CFB and OFB only ever use the forward transform, even for decryption.
			if (ActiveMode == CipherMode.CFB || ActiveMode == CipherMode.OFB)
				TwofishImpl.Encrypt(Block, subKeyTable.Values, sBoxes);
			else
				TwofishImpl.Decrypt(Block, subKeyTable.Values, sBoxes);
		}
	}
}
