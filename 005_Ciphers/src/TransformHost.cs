using System.Security.Cryptography;
using CryptoBridge = Asn1Codec.CryptoHelper3;

namespace Ciphers
{
	/// <summary>
	/// AES-GCM (the transforms are CbcEncryptor and AuthenticatedDecryptor), and call helpers.
	/// </summary>
	internal partial class TransformHost
	{
		public TransformHost()
		{
			LegalBlockSizesValue = new KeySizes[]
			{
				new KeySizes(128, 128, 0)
			};
			LegalKeySizesValue = new KeySizes[]
			{
				new KeySizes(128, 256, 64)
			};
			ahj = new KeySizes[]
			{
				new KeySizes(96, 128, 8)
			};
			KeySizeValue = 128;
			BlockSizeValue = 128;
			FeedbackSizeValue = 128;
			n(128);
		}

		public override void GenerateKey()
		{
			f(CryptoBridge.GenerateRandomBytes(KeySizeValue / 8));
		}

		public override void GenerateIV()
		{
			// a 12-byte nonce needs no GHASH of the counter block
			T(CryptoBridge.GenerateRandomBytes(12));
		}

		public override IAuthenticatedTransform CreateEncryptorCore(byte[] key, byte[] nonce, byte[] aad)
		{
			return new CbcEncryptor(key, nonce, aad, s());
		}

		public override IAuthenticatedTransform CreateDecryptorCore(byte[] key, byte[] nonce, byte[] aad, byte[] tag)
		{
			return new AuthenticatedDecryptor(key, nonce, aad, tag);
		}



		internal sealed class EncoderOptions
		{
			internal bool HeaderWritten;
			internal int ModelOrder;
			internal int MemorySize;
		}
	}
}
