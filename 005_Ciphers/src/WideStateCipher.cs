using System.Security.Cryptography;
using nsoftware.Sys.Internal.Public;

namespace Ciphers {
	internal sealed partial class WideStateCipher: EncryptionModeBase {
		/// <summary>
		/// 16-byte blocks; the expansion fills 40 subkey words and a 1024-word table (four
		/// 256-entry boxes).
		/// </summary>
		internal WideStateCipher(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding): base(iv, 16, 16, mode, padding) {
			sBoxes = new RdnSequenceEncoder.UintBuffer();
			subKeys = new uint[40];
			sBoxes.Words = new uint[1024];
			TwofishImpl.ExpandKey(key, subKeys, sBoxes.Words);
			CanTransformMultiple = true;
			CanReuse = true;
		}

		/// <summary>
		/// One 16-byte block is encrypted with the expanded subkeys and tables.
		/// </summary>
		protected override void EncryptBlock() => TwofishImpl.Encrypt(Block, subKeys, sBoxes.Words);

	}
}
