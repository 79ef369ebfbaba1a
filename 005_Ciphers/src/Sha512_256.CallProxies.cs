using System;
using System.Security.Cryptography;
using nsoftware.Sys.Internal.Public;

namespace Ciphers
{
	internal sealed partial class Sha512_256
	{
		internal static void SignCertificateRequest (IntPtr provider, int keySpec, byte[] algorithm, CERT_REQUEST_INFO requestInfo, byte[] encoded, ref int encodedLength, int key1, short key2) {
			CertMgrLib.CryptSignAndEncodeCertificate(provider, keySpec, algorithm, requestInfo, encoded, ref encodedLength);
		}
	}
}
