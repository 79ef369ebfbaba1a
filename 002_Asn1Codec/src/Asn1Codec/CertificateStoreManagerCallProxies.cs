using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Asn1Codec
{
    internal static partial class CertificateKeyExtractor
    {
        /// <summary>The extensions a PKCS#10 request asks for (its extensionRequest attribute, 1.2.840.113549.1.9.14); null when it has none.</summary>
        internal static object ha(AttributeSet attributes)
        {
            // The set comes as written in the request, implicitly tagged [0].
            Org.BouncyCastle.Asn1.Asn1Object set = Org.BouncyCastle.Asn1.Asn1Object.FromByteArray(attributes.ToBytes());
            foreach (Org.BouncyCastle.Asn1.Asn1Encodable item in set is Org.BouncyCastle.Asn1.Asn1TaggedObject ? Org.BouncyCastle.Asn1.Asn1Set.GetInstance((Org.BouncyCastle.Asn1.Asn1TaggedObject)set, false) : Org.BouncyCastle.Asn1.Asn1Set.GetInstance(set))
            {
                Org.BouncyCastle.Asn1.Pkcs.AttributePkcs attribute = Org.BouncyCastle.Asn1.Pkcs.AttributePkcs.GetInstance(item);
                if (attribute.AttrType.Id != "1.2.840.113549.1.9.14" || attribute.AttrValues.Count == 0) continue;
                ExtensionsSequenceCodec extensions = new ExtensionsSequenceCodec();
                extensions.ReadComplete(attribute.AttrValues[0].GetDerEncoded());
                return extensions;
            }
            return null;
        }
    }

    internal partial class BufferHelper
    {
        /// <summary>Whether two texts are the same.</summary>
        internal static bool c(string first, string second) { return string.Equals(first, second); }

        /// <summary>A serial number's big-endian bytes.</summary>
        internal static byte[] th(long value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian) Array.Reverse(bytes);
            return bytes;
        }
    }

    internal sealed partial class OutputWriter
    {
        /// <summary>Call proxy: closes the store.</summary>
        internal static void t<T0>(T0 store, char key1, char key2)
        {
            ((X509Store)(object)store).Close();
        }
    }

    /// <summary>Call proxies of the certificate exports.</summary>
    internal static class FormatContext
    {
        /// <summary>Call proxy: the certificate exported in the given form.</summary>
        internal static byte[] K<T0>(T0 certificate, X509ContentType type, int key1, char key2)
        {
            return ((X509Certificate)(object)certificate).Export(type);
        }
    }

    public partial class CipherSettings
    {
        /// <summary>Call proxy: the public key's algorithm object.</summary>
        internal static AsymmetricAlgorithm y<T0>(T0 publicKey, int key1, int key2)
        {
            return ((PublicKey)(object)publicKey).Key;
        }
    }

    /// <summary>Call proxies of the string splitting.</summary>
    internal static class SplitHelper
    {
        /// <summary>Call proxy: the text without the given characters at either end.</summary>
        internal static string l<T0>(T0 text, char[] characters, char key1, int key2)
        {
            return ((string)(object)text).Trim(characters);
        }
    }

    internal sealed partial class ValidityPeriodEncoder
    {
        /// <summary>Call proxy: the certificate's NotBefore (keys XOR to 3, as its FormatNotBefore caller gives) or NotAfter date.</summary>
        internal static DateTime GetCertificateDate<T0>(T0 certificate, char key1, char key2)
        {
            X509Certificate2 value = (X509Certificate2)(object)certificate;
            return (key1 ^ key2) == 3 ? value.NotBefore : value.NotAfter;
        }
    }

    internal sealed partial class PgpSubkey
    {
        /// <summary>Call proxy: the enumerator of the extensions.</summary>
        internal static X509ExtensionEnumerator y<T0>(T0 extensions, int key1, int key2)
        {
            return ((X509ExtensionCollection)(object)extensions).GetEnumerator();
        }
    }

    internal sealed partial class SmimeEncoder
    {
        /// <summary>Call proxy: the OID's dotted value.</summary>
        internal static string j<T0>(T0 oid, int key1, char key2)
        {
            return ((Oid)(object)oid).Value;
        }
    }

    internal sealed partial class PrimaryForwarder
    {
        /// <summary>Call proxy: the public key's algorithm OID.</summary>
        internal static Oid l<T0>(T0 publicKey, int key1, int key2)
        {
            return ((PublicKey)(object)publicKey).Oid;
        }
    }

    public abstract partial class DataProviderHooks
    {
        /// <summary>Call proxy: the certificate's X.509 version.</summary>
        internal static int GetCertificateVersion<T0>(T0 certificate, char key1, int key2)
        {
            return ((X509Certificate2)(object)certificate).Version;
        }
    }
}
