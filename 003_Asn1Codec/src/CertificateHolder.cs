/*
 * Pairs certificate data with a record set, and reads the raw encoded bytes of an X509 certificate
 * through a generic helper.
 */
namespace Asn1Codec {
    using System.Security.Cryptography.X509Certificates;

    internal sealed class CertificateHolder {
        /// <summary>
        /// Each new holder gets its own fresh instances here and below, so neither field is null
        /// after construction unless reassigned.
        /// </summary>
        public CertificateInfo Certificate = new CertificateInfo();

        public RecordSet Record = new RecordSet();

        public CertificateHolder() {

        }

        /// <summary>
        /// The constraint accepts any X509Certificate2 subtype; the result comes only from
        /// certificate.RawData, and seed1 and seed2 do not change it.
        /// </summary>
        internal static byte[] GetRawData<TCertificate>(TCertificate certificate, char seed1, char seed2) where TCertificate : X509Certificate2 {
            return certificate.RawData;
        }

        #region Nested Types

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct CertificateRecord {
            internal int Index;
            internal bool IsValid;
            internal bool IsRevoked;
            internal string Name;
            internal string Issuer;

            internal PendingBuffer Info;
        }

        #endregion
    }
}
