/*
 * Encodes a list of identifier elements and names ObjectIdentifierElement as the element jF
 * supplies; two small structs are nested alongside. GF writes the items in index order into a
 * fresh buffer, then calls Hc and passes Jt's result to the output.
 */
#pragma warning disable

namespace kwo170n {
    internal sealed class ExtendedKeyUsage : CollectionElement {
        public ExtendedKeyUsage() {
            x = 48;
        }
        public override void GF(BerEncodingBuffer output) {
            BerEncodingBuffer content = new BerEncodingBuffer();
            // An empty list skips the loop but still reaches Hc and output.HY.
            for (int index = 0; index < K.v(); index++) {
                // Every item must be an identifier (ObjectIdentifierElement); any other type throws code 222.
                if (!(K.r(index) is ObjectIdentifierElement)) {
                    throw new CodedException(222, "Type validation error in ExtKeyUsage.");
                }
                ((ObjectIdentifierElement)K.r(index)).GF(content);
            }
            content.Hc(x);
            output.HY(content.Jt());
        }
        protected internal override BerElement jF() {
            return new ObjectIdentifierElement();
        }
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct ByteData {
            internal byte[] Bytes;
        }
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct LookupData {
            internal nn<string, IColumnValueConverter> Map;
        }
    }
}
