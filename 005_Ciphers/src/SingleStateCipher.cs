using System.Security.Cryptography;

namespace Ciphers {
	internal sealed partial class SingleStateCipher: EncryptionModeBase {
		/// <summary>
		/// Block size follows the IV length, so a 16-byte IV gives 16-byte blocks.
		/// </summary>
		internal SingleStateCipher(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding): base(iv, iv.Length, iv.Length, mode, padding) {
			keyBuffer = new WildcardFilter.WordBuffer();
			keyBuffer.Words = new uint[4];
			XxteaCipher.LoadKey(key, keyBuffer.Words);
			CanTransformMultiple = true;
			CanReuse = true;
		}

		protected override void EncryptBlock() => XxteaCipher.EncryptXxtea(Block, keyBuffer.Words);
	}
}
