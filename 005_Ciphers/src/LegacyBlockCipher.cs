/*
 * Sets up a symmetric cipher with a fixed 64-bit block, 40–128-bit keys, CBC mode and no padding,
 * and passes the current mode and padding to separate encrypting and decrypting transforms. Random
 * keys and IVs come from the helper, sized from the bit settings.
 */
using System;
using System.Collections;
using System.Data.Common;
using System.Security.Cryptography;
using CryptoBridge = Asn1Codec.CryptoHelper3;

namespace Ciphers
{
	internal partial class LegacyBlockCipher : CipherBase
	{
		protected const int BytesPerBlock = 16;
		public LegacyBlockCipher()
		{
			// Keys run from 40 to 128 bits in 8-bit steps, so 40, 48, up to 128.
			LegalKeySizesValue = new KeySizes[] { new KeySizes(40, 128, 8) };
			LegalBlockSizesValue = new KeySizes[] { new KeySizes(64, 64, 0) };
			BlockSizeValue = 64;
			FeedbackSizeValue = 64;
			KeySizeValue = 128;
			ModeValue = CipherMode.CBC;
			PaddingValue = PaddingMode.None;
		}
		public override ICryptoTransform CreateDecryptor(byte[] b, byte[] e)
		{
			return new SchemaCipher(b, e, ModeValue, PaddingValue);
		}
		public override ICryptoTransform CreateEncryptor(byte[] b, byte[] e)
		{
			return new HashKeyCipher(b, e, ModeValue, PaddingValue);
		}
		public override void GenerateKey()
		{
			// Bits become bytes, so the default 128 gives 16 random bytes.
			this.SetKeyBytes(CryptoBridge.GenerateRandomBytes(KeySizeValue/8));
		}
		public override void GenerateIV()
		{
			// The IV follows the feedback size, so 64 bits give 8 bytes.
			this.InitVector(CryptoBridge.GenerateRandomBytes(FeedbackSizeValue/8));
		}
		public override void SetKeyBytes(byte[] b)
		{
			base.SetKeyBytes(b);
		}
		internal static int ReadFeedbackSize<T0>(T0 b, int e, char g) where T0:SymmetricAlgorithm
		{
			return b.FeedbackSize;
		}
		internal static IDictionaryEnumerator GetHashtableEnumerator<T0>(T0 b, short e, char g) where T0:Hashtable
		{
			return b.GetEnumerator();
		}
		internal static bool ContainsParameter<T0, T1>(T0 b, T1 e, short g, int i) where T0:DbParameterCollection where T1:class
		{
			// The cast goes through object, so a T1 that is not a string throws
			// InvalidCastException at run time.
			return b.Contains((string)(object)e);
		}
	}
}
