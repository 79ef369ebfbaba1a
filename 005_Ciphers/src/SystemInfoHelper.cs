/*
 * Inherits AlgorithmIdCodec's name-and-value sequence handling and adds two wrappers: one sets a
 * WebRequest's PreAuthenticate flag, the other forwards its arguments to a certificate
 * sign-and-encode call, returning the size through encodedLength.
 */
using System;
using System.Net;

namespace Ciphers {
  sealed partial class SystemInfoHelper : AlgorithmIdCodec {
    public SystemInfoHelper() { }
    internal static void SetPreAuthenticate<T0>(T0 request, bool preAuthenticate, int seedA, int seedB) where T0 : WebRequest {
      request.PreAuthenticate = preAuthenticate;
    }
    internal static void SignCertificate(IntPtr provider, int keySpec, nsoftware.Sys.Internal.Public.CERT_INFO certInfo, nsoftware.Sys.Internal.Public.CRYPT_ALGORITHM_IDENTIFIER signatureAlgorithm, byte[] encoded, ref int encodedLength, short seedA, int seedB) {
      nsoftware.Sys.Internal.Public.CertMgrLib.CryptSignAndEncodeCertificate(provider, keySpec, certInfo, signatureAlgorithm, encoded, ref encodedLength);
    }
  }
}
