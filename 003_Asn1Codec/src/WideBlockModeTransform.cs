/*
 * Runs ChaCha20Cipher over 64-byte blocks, keyed once with key, nonce and starting counter. Stream
 * mode makes TransformFinalBlock resize _buff to the whole input and call ProcessBlock once, which
 * passes it to chacha.Process.
 */
namespace Asn1Codec
{
	using System.Security.Cryptography;

	internal sealed class WideBlockModeTransform : BlockCipherModeBase
	{
		private ChaCha20Cipher chacha;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="nonce"></param>
		/// <param name="mode"></param>
		/// <param name="padding"></param>
		/// <param name="counter"></param>
		internal WideBlockModeTransform(byte[] key, byte[] nonce, CipherMode mode, PaddingMode padding, long counter) : base(nonce, 64, 64, mode, padding)
		{
            this.chacha					= new ChaCha20Cipher();
			this.chacha.SetKeyNonce(key, nonce, counter);
			_streamMode					= true;
			_useCng						= true;
			_initialized				= true;
		}

		protected override void ProcessBlock()
		{
			this.chacha.Process(_buff);
		}
	}
}
