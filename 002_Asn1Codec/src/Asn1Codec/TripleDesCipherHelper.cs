/*
 * Runs Triple DES encryption and decryption on a whole byte array or streamed between
 * StreamAdapter objects, using an algorithm from CryptoHelper.CreateSymmetricAlgorithm("3des")
 * with PKCS7 padding. Each cipher method allocates a new array sized from IV (from key in
 * Decrypt3DesStream) and passes it with the caller's bytes to ArrayCopier.s. The transform is then
 * built with that new array instead of the caller's. There is no FIPS check here, unlike the RC2
 * helper. Streams are handled in buffers of 1000 cipher blocks: full buffers go through
 * TransformBlock and the remainder through TransformFinalBlock.
 */
using System;
using System.ComponentModel;
using System.Resources;
using System.Security.Cryptography;
using MelmeTro;

namespace Asn1Codec
{
	internal sealed class TripleDesCipherHelper
	{
		/// <summary>
		/// With PKCS7 the output is 1 to one block of bytes longer than block, e.g. with an 8-byte
		/// block 16 bytes in give 24 out.
		/// </summary>
		public static Byte[] Encrypt3Des(byte[] block, byte[] key, byte[] IV)
		{
			object transform = null;
			object symmetricAlgorithm = CryptoHelper.CreateSymmetricAlgorithm("3des");
			((SymmetricAlgorithm)symmetricAlgorithm).Padding = PaddingMode.PKCS7;
			byte[] rgbIV = new byte[checked(IV.Length)];
			ArrayCopier.s<Array, Array>(IV, 0, (byte[])rgbIV, 0, checked(IV.Length), 'Ț', 534);
			transform = DsaEncodedKey.CreateTransform((SymmetricAlgorithm)symmetricAlgorithm, key, (byte[])rgbIV, 738, 'ʲ');
			return ((ICryptoTransform)transform).TransformFinalBlock(block, 0, block.Length);
		}
		/// <summary>
		/// Decrypts block in one call through FeedRequestHandler.DecryptWith; TransformFinalBlock
		/// strips the padding, so 24 bytes that carried a full padding block come back as 16.
		/// </summary>
		public static Byte[] Decrypt3Des(Byte[] block, Byte[] key, Byte[] IV)
		{
			IDisposable disposable = null;
			object symmetricAlgorithm = CryptoHelper.CreateSymmetricAlgorithm("3des");
			((SymmetricAlgorithm)symmetricAlgorithm).Padding = PaddingMode.PKCS7;
			byte[] rgbIV = new byte[checked(IV.Length)];
			ArrayCopier.s<Array, Array>(IV, 0, rgbIV, 0, checked(IV.Length), '°', 188);
			disposable = FeedRequestHandler.DecryptWith((SymmetricAlgorithm)symmetricAlgorithm, key, rgbIV, 382, 257);
			return ((ICryptoTransform)disposable).TransformFinalBlock(block, 0, block.Length);
		}
		public static void Encrypt3DesStream(Byte[] content, StreamAdapter result, StreamAdapter result_oid, Byte[] key, Byte[] IV, HashAlgorithm[] hashAlgorithm)
		{
			IDisposable disposable = null;
			object symmetricAlgorithm = CryptoHelper.CreateSymmetricAlgorithm("3des");
			((SymmetricAlgorithm)symmetricAlgorithm).Padding = PaddingMode.PKCS7;
			byte[] rgbIV = new byte[checked(IV.Length)];
			ArrayCopier.s<Array, Array>(IV, 0, rgbIV, 0, checked(IV.Length), 'Ǣ', 494);
			disposable = DsaEncodedKey.CreateTransform((SymmetricAlgorithm)symmetricAlgorithm, key, rgbIV, 752, 'ʠ');
			object inputBuffer = new byte[checked(((ICryptoTransform)disposable).InputBlockSize * 1000)];
			object array = new byte[checked(((ICryptoTransform)disposable).OutputBlockSize * 1000)];
			int num = 0;
			int num2 = 0;
			// Non-empty content is passed to e with the input buffer, and num starts at
			// content.Length, so the first read lands after those bytes.
			bool flag = (content.Length > 0);
			if (flag)
			{
				MelmeTro.OdataOps.GetOAuthAuthorizationURL.e<Array, Array>(content, (byte[])inputBuffer, content.Length, 178, 177);
				num = content.Length;
			}
			for (int i = 0; i < hashAlgorithm.Length; i++)
			{
				flag = (hashAlgorithm[i] == null);
				if (flag)
				{
					continue;
				}
				HashDigestField.InitializeHash(hashAlgorithm[i], 267, 'Ŗ');
				
			}
			checked
			{
				// A negative read counts as 0. A full buffer is encrypted, fed to each non-null
				// hash and written to result_oid. A short buffer ends the loop with its length
				// still in num.
				while ((num += Math.Max(result.ReadBlock((byte[])inputBuffer, num, ((byte[])inputBuffer).Length - num), 0)) > 0)
				{
					flag = (num == ((byte[])inputBuffer).Length);
					if (!flag)
					{
						break;
					}
					num2 = ((ICryptoTransform)disposable).TransformBlock((byte[])inputBuffer, 0, num, (byte[])array, 0);
					for (int j = 0; j < hashAlgorithm.Length; j++)
					{
						flag = (hashAlgorithm[j] == null);
						if (flag)
						{
							continue;
						}
						CacheEntry4.TransformBlocks(hashAlgorithm[j], (byte[])inputBuffer, 0, num, (byte[])inputBuffer, 0, '̗', 868);
					}
					result_oid.WriteRange((byte[])array, 0, num2);
					num = 0;
				}
				// Leftover bytes, possibly none, are encrypted with padding and written out, then
				// passed to TransformFinalBlock of each non-null hash.
				result_oid.WriteBytes(((ICryptoTransform)disposable).TransformFinalBlock((byte[])inputBuffer, 0, (num != -1) ? num : 0));
				for (int k = 0; k < hashAlgorithm.Length; k++)
				{
					flag = (hashAlgorithm[k] == null);
					if (flag)
					{
						continue;
					}
					hashAlgorithm[k].TransformFinalBlock((byte[])inputBuffer, 0, (num != -1) ? num : 0);
				}
			}
		}
		/// <summary>
		/// Content takes the DecryptWith slot that key takes in Decrypt3Des, and the key-sized
		/// array takes the slot of the IV array. Each Read must fill the whole buffer because,
		/// unlike the RC2 decryptor, there is no ReadBlock top-up. The first short Read therefore
		/// ends the loop, and its bytes go to TransformFinalBlock.
		/// </summary>
		public static void Decrypt3DesStream(StreamAdapter result, StreamAdapter result_oid, Byte[] content, Byte[] key)
		{
			IDisposable disposable = null;
			object symmetricAlgorithm = CryptoHelper.CreateSymmetricAlgorithm("3des");
			((SymmetricAlgorithm)symmetricAlgorithm).Padding = PaddingMode.PKCS7;
			byte[] rgbIV = new byte[checked(key.Length)];
			ArrayCopier.s<Array, Array>(key, 0, rgbIV, 0, checked(key.Length), '˙', 725);
			disposable = FeedRequestHandler.DecryptWith((SymmetricAlgorithm)symmetricAlgorithm, content, rgbIV, 618, 533);
			object inputBuffer = new byte[checked(((ICryptoTransform)disposable).InputBlockSize * 1000)];
			int num = 0;
			checked
			{
				while ((num = result.Read((byte[])inputBuffer)) > 0)
				{
					object array = new byte[checked(((ICryptoTransform)disposable).OutputBlockSize * 1000)];
					if (num != ((byte[])inputBuffer).Length)
					{
						break;
					}
					int inputCount = ((ICryptoTransform)disposable).TransformBlock((byte[])inputBuffer, 0, num, (byte[])array, 0);
					result_oid.WriteRange((byte[])array, 0, inputCount);
				}
				result_oid.WriteBytes(((ICryptoTransform)disposable).TransformFinalBlock((byte[])inputBuffer, 0, (num != -1) ? num : 0));
			}
		}
		/// <summary>
		/// Returns the InputBlockSize of an encrypting transform, the unit the stream buffers are
		/// sized in.
		/// </summary>
		public static Int32 GetTripleDesBlockSize(byte[] key, byte[] IV)
		{
			IDisposable disposable = null;
			object symmetricAlgorithm = CryptoHelper.CreateSymmetricAlgorithm("3des");
			((SymmetricAlgorithm)symmetricAlgorithm).Padding = PaddingMode.PKCS7;
			object rgbIV = new byte[checked(IV.Length)];
			ArrayCopier.s<Array, Array>(IV, 0, (byte[])rgbIV, 0, checked(IV.Length), 'ɘ', 596);
			disposable = DsaEncodedKey.CreateTransform((SymmetricAlgorithm)symmetricAlgorithm, key, (byte[])rgbIV, 402, 'ǂ');
			return ((ICryptoTransform)disposable).InputBlockSize;
		}

		public TripleDesCipherHelper()
		{
		}

		internal static object GetDefaultValue<T0>(T0 attribute, char seed, short check) where T0 : DefaultValueAttribute
		{
			return attribute.Value;
		}
	}
}
