/*
 * Decrypting transform with 64-byte blocks. After the constructor loads key, nonce and starting
 * counter into ChaCha20Core, each buffer the base collects passes through ApplyKeyStream.
 */
using System.Security.Cryptography;

namespace SqlFunctions
{
	internal sealed class WideDecryptor : DecryptorBase
	{
		private ChaCha20Core core = new ChaCha20Core();

		internal WideDecryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, long counter) : base(iv, 64, 64, mode, padding)
		{
			this.core.SetKeyAndNonce(key, iv, counter);
			this.bqq = true;
			this.t = true;
			this.bql = true;
		}

		protected override void TransformBuffer()
		{
			this.core.ApplyKeyStream(this.bqn);
		}
	}
}
