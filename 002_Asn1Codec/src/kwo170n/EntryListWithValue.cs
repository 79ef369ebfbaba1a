/*
 * Encodes and decodes a two-part sequence: an RXp list, then an octet-string value. It also has a
 * certificate issuer helper. GF writes Entries and then Value into a fresh buffer. Yc reads them
 * in the same order and returns the current offset as soon as either part's P is false.
 */
#pragma warning disable

namespace kwo170n {
    internal sealed class EntryListWithValue : BerElement {
        internal RXp Entries = new RXp();
        internal OctetStringValue Value = new OctetStringValue();
        public EntryListWithValue() {
            x = 48;
        }
        public override void GF(BerEncodingBuffer output) {
            BerEncodingBuffer content = new BerEncodingBuffer();
            Entries.GF(content);
            Value.GF(content);
            content.Hc(x);
            output.HY(content.Jt());
        }
        protected internal override int Yc(byte[] data, int offset) {
            offset = Entries.Ye(data, offset);
            if (!Entries.P) {
                return offset;
            }
            offset = Value.Ye(data, offset);
            if (!Value.P) {
                return offset;
            }
            return this.E(data, offset);
        }
        /// <summary>
        /// Returns the certificate's issuer only when key1 XOR key2 is 44, otherwise null.
        /// </summary>
        internal static string GetIssuer<T0>(T0 certificate, int key1, char key2) where T0 : System.Security.Cryptography.X509Certificates.X509Certificate {
            string issuer = null;
            if ((key2 ^ key1) - 44 == 0) {
                issuer = certificate.Issuer;
            }
            return issuer;
        }
    }
}
