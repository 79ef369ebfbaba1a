using System;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
    internal sealed partial class BinaryExpression
    {
        /// <summary>Call proxy: the X.500 name encoded into the blob (crypt32 CertStrToName, X.500 string form).</summary>
        internal static void EncodeNameTo<T0, T1>(T1 blob, T0 name, int key1, char key2)
        {
            int size = 0;
            if (!CertificateNative.CertChainNative.k(65537, (string)(object)name, 3, IntPtr.Zero, IntPtr.Zero, ref size, IntPtr.Zero))
                throw new NSSystemException(NSSystem.FormatLastError());
            CAPIBlob target = (CAPIBlob)(object)blob;
            target.Allocate(size);
            if (!CertificateNative.CertChainNative.k(65537, (string)(object)name, 3, IntPtr.Zero, target.GetBlob().pbData, ref size, IntPtr.Zero))
                throw new NSSystemException(NSSystem.FormatLastError());
        }
    }

    internal sealed partial class TextValue2
    {
        /// <summary>Call proxy: the blob's CRYPT_BLOB.</summary>
        internal static CRYPT_BLOB ToCryptBlob<T0>(T0 blob, int key1, int key2)
        {
            return ((CAPIBlob)(object)blob).GetBlob();
        }
    }

    /// <summary>Call proxies of the certificate request signing.</summary>
    internal static class ContainerSigner
    {
        /// <summary>Call proxy: the request signed and encoded with the provider's key (crypt32 CryptSignAndEncodeCertificate).</summary>
        internal static void P(IntPtr provider, int keySpec, byte[] algorithm, CERT_REQUEST_INFO request, byte[] encoded, ref int length, char key1, int key2)
        {
            CertMgrLib.CryptSignAndEncodeCertificate(provider, keySpec, algorithm, request, encoded, ref length);
        }
    }

    /// <summary>Call proxies of the OID table.</summary>
    internal static class CrcVerifyStream
    {
        /// <summary>Call proxy: the name of an OID table entry (crypt32 CryptFindOIDInfo).</summary>
        internal static string FindOidName(uint keyType, byte[] key, int group, int key1, char key2)
        {
            return WinSSL.CryptFindOIDInfoReturnString(keyType, key, group);
        }
    }

    public partial class BridgeException
    {
        /// <summary>Call proxy: a little-endian 32-bit value of the buffer.</summary>
        internal static int ReadInt32(byte[] data, int offset, int key1, int key2)
        {
            return BitConverter.ToInt32(data, offset);
        }
    }

    internal partial class SessionBase
    {
        /// <summary>CERT_SYSTEM_STORE_CURRENT_USER, the system store location of the current user.</summary>
        internal const int Default2 = 65536;
    }

    internal partial class BufferHelper
    {
        /// <summary>A store's name as it is listed.</summary>
        internal static string Uc(string text) { return text ?? ""; }

        /// <summary>A PEM-like armor with dashes of the given count, an optional Comment header and base64 lines of lineLength (RFC 4716 with 4 dashes).</summary>
        internal static byte[] P(byte[] data, string label, int dashes, int lineLength, string comment)
        {
            string line = new string('-', dashes);
            System.Text.StringBuilder text = new System.Text.StringBuilder(line + " BEGIN " + label + " " + line + "\r\n");
            if (!string.IsNullOrEmpty(comment)) text.Append("Comment: \"" + comment + "\"\r\n");
            string body = Convert.ToBase64String(data);
            for (int i = 0; i < body.Length; i += lineLength) text.Append(body.Substring(i, Math.Min(lineLength, body.Length - i)) + "\r\n");
            return Ux(text.Append(line + " END " + label + " " + line + "\r\n").ToString());
        }
    }

    internal static partial class CertificateKeyExtractor
    {
        /// <summary>The certificate of a file (PEM or DER); result[0] is its PEM text.</summary>
        internal static CertificateHolder ss(string path, string[] result)
        {
            CertificateHolder certificate = new CertificateHolder(path);
            result[0] = BufferHelper.Us(certificate.g());
            return certificate;
        }
    }
}

namespace MelmeTro.help.odata
{
    internal sealed partial class pg_RSBcall_rst
    {
        /// <summary>Call proxy: the request with its extensions attribute signed and encoded (crypt32 CryptSignAndEncodeCertificate).</summary>
        internal static void SignAndEncodeCertificate(IntPtr provider, int keySpec, byte[] algorithm, CERT_REQUEST_INFO request, byte[] encoded, byte[] attributeValue, byte[] attributeOid, ref int length, char key1, int key2)
        {
            CertMgrLib.CryptSignAndEncodeCertificate(provider, keySpec, algorithm, request, encoded, attributeValue, attributeOid, ref length);
        }
    }

    internal sealed partial class pg_op_fileread_rst
    {
        /// <summary>Call proxy: the system stores of a location, each handed to the callback (crypt32 CertEnumSystemStore).</summary>
        internal static bool EnumerateCertStore<T0>(int flags, IntPtr location, IntPtr argument, T0 callback, char key1, char key2)
        {
            return WinSSL.CertEnumSystemStore(flags, location, argument, (WinSSL.StoreEnumCallbackDelegate)(object)callback);
        }
    }
}
