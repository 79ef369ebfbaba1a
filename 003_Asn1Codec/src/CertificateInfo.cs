/*
 * Groups three separate record sets and reads the signature algorithm identifier of an X509
 * certificate.
 */
namespace Asn1Codec {
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;

    internal sealed class CertificateInfo {
        public RecordSet Primary = new RecordSet();

        public RecordSet Secondary = new RecordSet();

        public RecordSet Tertiary = new RecordSet();

        public CertificateInfo() {
        }

        /// <summary>
        /// Returns the Oid from SignatureAlgorithm; only certificate affects the result.
        /// </summary>
        internal static Oid GetSignatureAlgorithm<TCertificate>(TCertificate certificate, char seed1, short seed2) where TCertificate : X509Certificate2 {
            return certificate.SignatureAlgorithm;
        }
    }
}
