using System.Security.Cryptography;

namespace Ciphers
{
	/// <summary>
	/// Base of the AEAD algorithms (AES-GCM, ChaCha20-Poly1305). Subclasses build the encrypting
	/// transform from key, nonce and associated data, and the decrypting one from those and the tag.
	/// </summary>
	internal abstract class AeadAlgorithmBase : CipherBase
	{
		// error code of a failed tag check
		public static int N = 2001;

		// the legal tag sizes in bits
		protected KeySizes[] ahj = null;

		private int tagSize;

		protected byte[] associatedData = new byte[0];

		protected byte[] tag = new byte[0];

		protected AeadAlgorithmBase()
		{
		}

		public abstract IAuthenticatedTransform CreateEncryptorCore(byte[] key, byte[] nonce, byte[] aad);

		public abstract IAuthenticatedTransform CreateDecryptorCore(byte[] key, byte[] nonce, byte[] aad, byte[] tag);

		// the tag size in bits
		public virtual int s()
		{
			return tagSize;
		}

		public virtual void n(int bits)
		{
			if (!IsLegalTagSize(bits)) {
				throw new CryptographicException("Tag length is not valid.");
			}
			tagSize = bits;
		}

		// sets the key
		public virtual void f(byte[] key)
		{
			SetKeyBytes(key);
		}

		// sets the nonce
		public virtual void T(byte[] nonce)
		{
			IVValue = (byte[])nonce.Clone();
		}

		public override ICryptoTransform CreateEncryptor()
		{
			if (KeyValue == null) {
				GenerateKey();
			}
			return CreateEncryptorCore(KeyValue, IVValue, associatedData);
		}

		public override ICryptoTransform CreateDecryptor()
		{
			return CreateDecryptorCore(KeyValue, IVValue, associatedData, tag);
		}

		public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
		{
			return CreateEncryptorCore(key, iv, associatedData);
		}

		public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
		{
			return CreateDecryptorCore(key, iv, associatedData, tag);
		}

		private bool IsLegalTagSize(int bits)
		{
			if (ahj == null) {
				return false;
			}
			for (int index = 0; index < ahj.Length; index++) {
				KeySizes sizes = ahj[index];
				for (int size = sizes.MinSize; size <= sizes.MaxSize; size += sizes.SkipSize) {
					if (size == bits) {
						return true;
					}
					if (sizes.SkipSize == 0) {
						break;
					}
				}
			}
			return false;
		}
	}
}
