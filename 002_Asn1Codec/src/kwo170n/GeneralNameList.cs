/*
 * Encodes a list of GeneralName items, throwing code 222 on any other item type, and names
 * GeneralName as the element jF supplies. A nested class pairs RSA parameters with a
 * private-parameters flag.
 */
#pragma warning disable

namespace kwo170n {
    internal sealed class GeneralNameList : CollectionElement {
        public GeneralNameList() {
            x = 48;
        }
        public override void GF(BerEncodingBuffer output) {
            BerEncodingBuffer content = new BerEncodingBuffer();
            // Items go in index order into the local buffer, so a throw part-way means output.HY
            // is never reached.
            for (int index = 0; index < K.v(); index++) {
                if (!(K.r(index) is GeneralName)) {
                    throw new CodedException(222, "Type validation error in Extensions.");
                }
                ((GeneralName)K.r(index)).GF(content);
            }
            content.Hc(x);
            output.HY(content.Jt());
        }
        protected internal override BerElement jF() {
            return new GeneralName();
        }
        internal sealed class RsaKeyData {
            internal System.Security.Cryptography.RSAParameters Parameters;
            internal bool IncludePrivateParameters;
            internal RsaKeyData() {
            }
        }
    }
}
