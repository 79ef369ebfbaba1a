using System.Security.Cryptography;

namespace Ciphers {
	internal sealed partial class ModeCipherState: DecryptionModeBase {
		/// <summary>
		/// Block size tracks the IV length, as in SingleStateCipher.
		/// </summary>
		internal ModeCipherState(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding): base(iv, iv.Length, iv.Length, mode, padding) {
			keyWords = new uint[4];
			XxteaCipher.LoadKey(key, keyWords);
			CanTransformMultiple = true;
			CanReuse = true;
		}

		protected override void EncryptOrDecryptBlock() {
			// CFB and OFB use the forward XXTEA transform both ways.
			if (ActiveMode == CipherMode.CFB || ActiveMode == CipherMode.OFB)
				XxteaCipher.EncryptXxtea(Block, keyWords);
			else
				XxteaCipher.DecryptXxtea(Block, keyWords);
		}
	}
}
