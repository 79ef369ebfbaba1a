/*
 * Gives the RC4 entry points the same shapes as the other cipher helpers, but every method throws
 * an Exception saying RC4 needs UseCryptoAPI, so no RC4 work is done here.
 */
using System;
using System.Security.Cryptography;

namespace Asn1Codec
{
	internal sealed class Rc4Unsupported
	{
		/// <summary>
		/// The exception is a plain Exception, not a CryptographicException, so handlers that catch
		/// only the latter will not see it.
		/// </summary>
		public static Byte[] Rc4Encrypt(Byte[] block, Byte[] key)
		{
			throw new Exception("RC4 is not supported unless UseCryptoAPI is true.");
		}
		public static Byte[] Rc4Decrypt(Byte[] block, Byte[] key)
		{
			throw new Exception("RC4 is not supported unless UseCryptoAPI is true.");
		}
		public static void Rc4EncryptStream(Byte[] content, StreamAdapter result, StreamAdapter result_oid, Byte[] key, HashAlgorithm[] hashAlgorithm)
		{
			throw new Exception("RC4 is not supported unless UseCryptoAPI is true.");
		}

		public static void Rc4DecryptStream(StreamAdapter result, StreamAdapter result_oid, Byte[] key)
		{
			throw new Exception("RC4 is not supported unless UseCryptoAPI is true.");
		}

		public static Int32 GetRc4KeyLength(byte[] key, byte[] IV)
		{
			throw new Exception("RC4 is not supported unless UseCryptoAPI is true.");
		}
		
		public Rc4Unsupported()
		{
		}
	}
}
