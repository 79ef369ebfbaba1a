/*
 * Encrypting counterpart of WideDecryptor. After the same key, nonce and counter setup, each
 * 64-byte buffer the base collects goes through ChaCha20Core.XorKeyStream.
 */
using System.Security.Cryptography;

namespace SqlFunctions
{
	internal sealed class WideEncryptor : EncryptorBase
	{
		private ChaCha20Core core = new ChaCha20Core();

		internal WideEncryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, long counter) : base(iv, 64, 64, mode, padding)
		{
			this.core.SetKeyAndNonce(key, iv, counter);
			this.bqq = true;
			this.t = true;
			this.bql = true;
		}

		protected override void TransformBuffer()
		{
			this.core.XorKeyStream(this.bqn);
		}
	}
}
