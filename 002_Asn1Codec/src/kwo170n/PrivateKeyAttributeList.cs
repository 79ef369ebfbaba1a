/*
 * Encodes a list of attribute entries and carries two unrelated helpers: a certificate lookup
 * gated on a key pair, and a class of range fields. GF writes the items in index order into a
 * fresh buffer, then calls Hc and passes Jt's result to the output. A throw part-way therefore
 * never reaches output.HY.
 */
#pragma warning disable

namespace kwo170n {
    /// <summary>
    /// SEQUENCE OF AttributeElement attribute entries; jF supplies the element used for decoding.
    /// </summary>
    internal sealed class PrivateKeyAttributeList : CollectionElement {
        public PrivateKeyAttributeList() {
            x = 48;
        }
        public override void GF(BerEncodingBuffer output) {
            BerEncodingBuffer content = new BerEncodingBuffer();
            for (int index = 0; index < K.v(); index++) {
                // Any item that is not an AttributeElement throws code 222 before it is written.
                if (!(K.r(index) is AttributeElement)) {
                    throw new CodedException(222, "Type validation error in PrivateKeyAttributes.");
                }
                ((AttributeElement)K.r(index)).GF(content);
            }
            // An empty list skips the loop and still reaches Hc and the hand-off to the output.
            content.Hc(x);
            output.HY(content.Jt());
        }
        protected internal override BerElement jF() {
            return new AttributeElement();
        }
        /// <summary>
        /// Returns certificates[index] only when key1 XOR key2 is 66; otherwise returns null
        /// without calling the indexer.
        /// </summary>
        internal static System.Security.Cryptography.X509Certificates.X509Certificate2 GetCertificate<T0>(T0 certificates, int index, int key1, char key2) where T0 : System.Security.Cryptography.X509Certificates.X509Certificate2Collection {
            System.Security.Cryptography.X509Certificates.X509Certificate2 certificate = null;
            if ((key2 ^ key1) - 66 == 0) {
                certificate = certificates[index];
            }
            return certificate;
        }
        internal sealed class RangeInfo {
            internal long Start;
            internal long End;
            internal int Length;
            internal RangeInfo() {
            }
        }
    }
}
