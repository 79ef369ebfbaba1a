/*
 * Runs RC2 encryption and decryption through SymmetricAlgorithm and ICryptoTransform, either on a
 * whole byte array or streamed between StreamAdapter objects. Every method first throws when
 * SessionBase.FipsCompliant is set. It then builds a WideKeyCipher with KeySize in bits from the
 * caller and PKCS7 padding, and gets its transform from DsaEncodedKey.CreateTransform or
 * FeedRequestHandler.DecryptWith. The stream methods work in buffers of 1000 cipher blocks, for
 * example 8000 bytes with an 8-byte block. Each full buffer goes through TransformBlock, and the
 * last partial buffer goes through TransformFinalBlock, which adds or strips the padding.
 */
using System;
using System.Configuration;
using System.Security.Cryptography;

namespace Asn1Codec
{
	internal sealed partial class Rc2CipherHelper
	{
		/// <summary>
		/// Transforms the whole block in one call; with PKCS7 on, the output is padded to whole
		/// cipher blocks, e.g. 13 bytes in with an 8-byte block give 16 bytes out.
		/// </summary>
		public static byte[] Rc2Encrypt(Byte[] block, Byte[] ID, Byte[] key, Int32 algid)
		{
			object obj = null;
			Boolean flag = SessionBase.FipsCompliant;
			if (flag)
			{
				throw new CryptographicException("Symmetric algorithm \"RC2\" is not supported in FIPS compliance mode.");
			}
			IDisposable disposable = null;
			obj = new WideKeyCipher();
			((SymmetricAlgorithm)obj).KeySize = algid;
			((SymmetricAlgorithm)obj).Padding = PaddingMode.PKCS7;
			disposable = DsaEncodedKey.CreateTransform((SymmetricAlgorithm)obj, ID, key, 477, 'ƍ');
			object obj2 = ((ICryptoTransform)disposable).TransformFinalBlock(block, 0, block.Length);
			return (byte[])obj2;
		}


		/// <summary>
		/// Counterpart built on FeedRequestHandler.DecryptWith; TransformFinalBlock drops the PKCS7
		/// padding bytes, so the result is shorter than block.
		/// </summary>
		public static byte[] Rc2Decrypt(Byte[] block, Byte[] ID, Byte[] key, Int32 algid)
		{
			object obj = null;
			Boolean flag = SessionBase.FipsCompliant;
			if (flag)
			{
				throw new CryptographicException("Symmetric algorithm \"RC2\" is not supported in FIPS compliance mode.");
			}
			obj = new WideKeyCipher();
			((SymmetricAlgorithm)obj).KeySize = algid;
			((SymmetricAlgorithm)obj).Padding = PaddingMode.PKCS7;
			obj = FeedRequestHandler.DecryptWith((SymmetricAlgorithm)obj, ID, key, 579, 572);
			object obj2 = ((ICryptoTransform)obj).TransformFinalBlock(block, 0, block.Length);
			return (obj2 as byte[]);
		}


		public static void Rc2EncryptStreamWithHashes(byte[] content, StreamAdapter resultEncoder, StreamAdapter resultOidEncoder, Byte[] key, Byte[] IV, Int32 algorithm, HashAlgorithm[] hashAlgorithm)
		{
			IDisposable disposable = null;
			Boolean flag = SessionBase.FipsCompliant;
			if (flag)
			{
				throw new CryptographicException("Symmetric algorithm \"RC2\" is not supported in FIPS compliance mode.");
			}
			object obj;
			obj = new WideKeyCipher();
			((SymmetricAlgorithm)obj).KeySize = algorithm;
			((SymmetricAlgorithm)obj).Padding = PaddingMode.PKCS7;
			disposable = DsaEncodedKey.CreateTransform((SymmetricAlgorithm)obj, key, IV, 260, 'Ŕ');
			object obj2 = new byte[((ICryptoTransform)disposable).InputBlockSize * 1000];
			object obj3 = new byte[((ICryptoTransform)disposable).OutputBlockSize * 1000];
			int inputCount = 0;
			int num = 0;
			// Non-empty content is passed to e with the input buffer, and inputCount starts at its
			// length, so the first read from resultEncoder fills the buffer only after those
			// bytes.
			bool flag2 = (content.Length > 0);
			if (flag2)
			{
				MelmeTro.OdataOps.GetOAuthAuthorizationURL.e<Array, Array>(content, (byte[])obj2, (int)content.Length, 169, 170);
				inputCount = content.Length;
			}
			
			// Null hash slots are skipped here and in both later loops.
			for (int i = 0; i < hashAlgorithm.Length; i++)
			{
				flag2 = (hashAlgorithm[i] == null);
				if (flag2)
				{
					continue;
				}
				HashDigestField.InitializeHash(hashAlgorithm[i], 411, 'ǆ');
				
			}
			checked
			{
				// Math.Max turns a negative read count into 0. Only a full buffer is encrypted,
				// hashed and written inside the loop. A read that leaves the buffer short,
				// including a zero read at end of stream, ends the loop with the leftover count
				// still in inputCount.
				while ((inputCount += Math.Max(resultEncoder.ReadBlock((byte[])obj2, inputCount, ((byte[])obj2).Length - inputCount), 0)) > 0)
				{
					flag2 = (inputCount == ((byte[])obj2).Length);
					if (!flag2)
					{
						break;
					}
					num = ((ICryptoTransform)disposable).TransformBlock((byte[])obj2, 0, inputCount, (byte[])obj3, 0);
					for (int j = 0; j < hashAlgorithm.Length; j++)
					{
						flag2 = (hashAlgorithm[j] == null);
						if (flag2)
						{
							continue;
						}
						CacheEntry4.TransformBlocks(hashAlgorithm[j], (byte[])obj2, 0, inputCount, (byte[])obj2, 0, 'ɨ', 539);
					}
					resultOidEncoder.WriteRange((byte[])obj3, 0, num);
					inputCount = 0;
				}
				// Leftover bytes are encrypted with padding, e.g. 300 bytes with an 8-byte block
				// give 304 output bytes, and 0 leftover bytes give one block of padding alone; the
				// same leftover bytes then finish each hash.
				resultOidEncoder.WriteBytes(((ICryptoTransform)disposable).TransformFinalBlock((byte[])obj2, 0, (inputCount != -1) ? inputCount : 0));
				for (int k = 0; k < hashAlgorithm.Length; k++)
				{
					flag2 = (hashAlgorithm[k] == null);
					if (flag2)
					{
						continue;
					}
					hashAlgorithm[k].TransformFinalBlock((byte[])obj2, 0, (inputCount != -1) ? inputCount : 0);
				}
			}
		}


		/// <summary>
		/// Reads ciphertext from result and writes plaintext to resultOid. Each outer pass calls
		/// Read, then calls ReadBlock until the buffer is full or a read returns 0. Only a full
		/// buffer goes through TransformBlock; the first short buffer ends the loop and goes to
		/// TransformFinalBlock, which strips the padding.
		/// </summary>
		public static void Rc2DecryptStream(StreamAdapter result, StreamAdapter resultOid, Byte[] content, Byte[] key, Int32 algorithm)
		{
			IDisposable disposable = null;
			Boolean flag = SessionBase.FipsCompliant;
			if (flag)
			{
				throw new CryptographicException("Symmetric algorithm \"RC2\" is not supported in FIPS compliance mode.");
			}
			object obj;
			obj = new WideKeyCipher();
			((SymmetricAlgorithm)obj).KeySize = algorithm;
			((SymmetricAlgorithm)obj).Padding = PaddingMode.PKCS7;
			disposable = FeedRequestHandler.DecryptWith((SymmetricAlgorithm)obj, content, key, 443, 452);
			object obj2 = new byte[((ICryptoTransform)disposable).InputBlockSize * 1000];
			int num = 0;
			checked
			{
				while ((num = result.Read((byte[])obj2)) > 0)
				{
					int read;
					while (num < ((byte[])obj2).Length && (read = result.ReadBlock((byte[])obj2, num, ((byte[])obj2).Length - num)) > 0)
					{
						num += read;
					}
					object obj3 = new byte[((ICryptoTransform)disposable).OutputBlockSize * 1000];
					if (num != ((byte[])obj2).Length)
					{
						break;
					}
					int inputCount = ((ICryptoTransform)disposable).TransformBlock((byte[])obj2, 0, num, (byte[])obj3, 0);
					resultOid.WriteRange((byte[])obj3, 0, inputCount);
				}
				resultOid.WriteBytes(((ICryptoTransform)disposable).TransformFinalBlock((byte[])obj2, 0, (num != -1) ? num : 0));
			}
		}

		/// <summary>
		/// Builds the same encrypting transform as the stream encryptor and returns its
		/// InputBlockSize, the unit the stream buffers are sized in; the FIPS check still applies.
		/// </summary>
		public static int GetRc2BlockSize(Byte[] key, Byte[] IV, Int32 algid)
		{
			IDisposable disposable = null;
			Boolean flag = SessionBase.FipsCompliant;
			if (flag)
			{
				throw new CryptographicException("Symmetric algorithm \"RC2\" is not supported in FIPS compliance mode.");
			}
			object obj;
			obj = new WideKeyCipher();
			((SymmetricAlgorithm)obj).KeySize = algid;
			((SymmetricAlgorithm)obj).Padding = PaddingMode.PKCS7;
			disposable = DsaEncodedKey.CreateTransform((SymmetricAlgorithm)obj, key, IV, 374, 'Ħ');
			int inputBlockSize = ((ICryptoTransform)disposable).InputBlockSize;
			return (int)inputBlockSize;
		}


		public Rc2CipherHelper()
		{
		}
	}
}
