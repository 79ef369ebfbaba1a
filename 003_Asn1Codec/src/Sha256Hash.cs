/*
 * HMAC over SHA-256, built by HashProvider with a 64-byte block. The class also carries unrelated
 * static pass-throughs: the raw bytes of AsnEncodedData, the authentication type of a
 * WindowsIdentity, and two calls into a native certificate wrapper, one deleting a certificate
 * from its store and one signing and encoding a certificate. In every helper the trailing key
 * parameters are ignored.
 */
using System;
using System.Security.Cryptography;
using System.Security.Principal;

namespace Asn1Codec
{
internal sealed class Sha256Hash : HashProvider
{
    public Sha256Hash() : this(default(byte[]))
    {
    }

    public Sha256Hash(byte[] key) : base("SHA256", key)
    {
    }

    internal static byte[] GetRawData<T0>(T0 data, short key1, int key2) where T0 : AsnEncodedData
    {
        return data.RawData;
    }

    internal static string GetAuthenticationType<T0>(T0 identity, short key1, short key2) where T0 : WindowsIdentity
    {
        return identity.AuthenticationType;
    }

    internal static bool DeleteCertificate(IntPtr certificate, short key1, int key2)
    {
        return nsoftware.Sys.Internal.Public.WinSSL.CertDeleteCertificateFromStore(certificate);
    }

    /// <summary>
    /// encodedLength is passed by ref, so the caller sees whatever length the native call leaves in
    /// it.
    /// </summary>
    internal static void SignCertificate(IntPtr provider, int encodingType, nsoftware.Sys.Internal.Public.CERT_INFO certInfo, nsoftware.Sys.Internal.Public.CRYPT_ALGORITHM_IDENTIFIER algorithm, byte[] encoded, ref int encodedLength, short key1, short key2)
    {
        nsoftware.Sys.Internal.Public.CertMgrLib.CryptSignAndEncodeCertificate(provider, encodingType, certInfo, algorithm, encoded, ref encodedLength);
    }
}
}
