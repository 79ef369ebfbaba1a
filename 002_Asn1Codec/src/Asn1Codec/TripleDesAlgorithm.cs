using System;
using System.Security.Cryptography;
using MelmeTro;

namespace Asn1Codec
{
	internal class TripleDesAlgorithm : WeakKeyDesAlgorithm
	{
		/// <summary>
		/// Accepts 128- or 192-bit keys; the 128-bit default corresponds to two 8-byte DES keys.
		/// </summary>
		public TripleDesAlgorithm()
		{
			TripleDesAlgorithm algorithm = this;
			global::System.Security.Cryptography.KeySizes[] array = new global::System.Security.Cryptography.KeySizes[]
			{
				new global::System.Security.Cryptography.KeySizes(128, 192, 64)
			};
			algorithm.LegalKeySizesValue = array;
			base.KeySizeValue = 128;
		}

		public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
		{
			SymmetricDecryptor decryptor = new SymmetricDecryptor(key, iv, ModeValue, PaddingValue);
			return decryptor as global::System.Security.Cryptography.ICryptoTransform;
		}

		public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
		{
			IDisposable disposable = new SymmetricEncryptor(key, iv, ModeValue, PaddingValue);
			return (ICryptoTransform)disposable;
		}

		public override void SetKey(byte[] key)
		{
			base.SetKey(key);
			// Each 8-byte DES subkey is checked separately; the third is present only in a 24-byte
			// key.
			WeakKeyDesAlgorithm.ValidateWeakKey(KeyValue, 0);
			WeakKeyDesAlgorithm.ValidateWeakKey(KeyValue, 8);
			bool flag = KeyValue.Length != 24;
			if (!flag)
			{
				WeakKeyDesAlgorithm.ValidateWeakKey(KeyValue, 16);
			}
		}
	}
}
