/*
 * Encodes and decodes a two-part sequence, a VersionNumberElement followed by an ROO element, and
 * stops the decode at the first part whose P is false. A nested class holds a byte array.
 */
#pragma warning disable

namespace kwo170n {
    internal sealed class KeyInfoSequence : BerElement {
        internal VersionNumberElement Algorithm = new VersionNumberElement();
        internal ROO KeyData = new ROO();
        public KeyInfoSequence() {
            x = 48;
        }
        public override void GF(BerEncodingBuffer output) {
            BerEncodingBuffer content = new BerEncodingBuffer();
            Algorithm.GF(content);
            KeyData.GF(content);
            content.Hc(x);
            output.HY(content.Jt());
        }
        protected internal override int Yc(byte[] data, int offset) {
            offset = Algorithm.Ye(data, offset);
            if (!Algorithm.P) {
                return offset;
            }
            offset = KeyData.Ye(data, offset);
            if (!KeyData.P) {
                return offset;
            }
            // Once both parts succeed, E receives the offset just past KeyData.
            return this.E(data, offset);
        }
        internal sealed class KeyMaterial {
            internal byte[] Bytes;
            internal KeyMaterial() {
            }
        }
    }
}
