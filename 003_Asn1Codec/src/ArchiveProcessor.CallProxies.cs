using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Asn1Codec
{
	internal sealed partial class ArchiveProcessor
	{
		/// <summary>
		/// Call proxy: signs data with the private key the platform holds for the certificate
		/// whose handle is given (the CryptoAPI key of a Windows store), hashing with the
		/// CryptoAPI hash algorithm id (32772 CALG_SHA1, 32780-32782 CALG_SHA_256/384/512).
		/// </summary>
		internal static byte[] ComputeSignature(byte[] data, IntPtr certificate, int hashAlgorithm, int key1, int key2)
		{
			RSACryptoServiceProvider key = (RSACryptoServiceProvider)new X509Certificate2(certificate).PrivateKey;
			string hashName = hashAlgorithm == 32780 ? "SHA256" : hashAlgorithm == 32781 ? "SHA384" : hashAlgorithm == 32782 ? "SHA512" : "SHA1";
			return key.SignData(data, CryptoConfig.MapNameToOID(hashName));
		}
	}
}
