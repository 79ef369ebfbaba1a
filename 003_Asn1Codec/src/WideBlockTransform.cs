/*
 * Supplies a ChaCha20Core step to EncryptModeBase with 64-byte blocks: the core is keyed once with
 * key, nonce and starting counter, stream mode is set, and ProcessBuffer hands _buff to Update.
 */
namespace Asn1Codec
{
	using System.Security.Cryptography;

	internal sealed class WideBlockTransform : EncryptModeBase
	{
		private ElGamalCryptoTransform.KeyHolder chacha;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="key"></param>
		/// <param name="nonce"></param>
		/// <param name="mode"></param>
		/// <param name="padding"></param>
		/// <param name="counter"></param>
		internal WideBlockTransform(byte[] key, byte[] nonce, CipherMode mode, PaddingMode padding, long counter) : base(nonce, 64, 64, mode, padding)
		{
            this.chacha					= new ElGamalCryptoTransform.KeyHolder();
			this.chacha.Key				= new ChaCha20Core();
			this.chacha.Key.SetKeyNonce(key, nonce, counter);
			_streamMode					= true;
			_useCng						= true;
			_initialized				= true;
		}

		protected override void ProcessBuffer()
		{
			this.chacha.Key.Update(_buff);
		}
	}
}
