/*
 * Encodes and decodes an extension sequence made of an identifier, an optional Critical element
 * and a value, plus static helpers that act only for chosen key pairs. GF and Yc both handle
 * Critical only while Critical.K() is true. On decode, that choice is made once, from the byte
 * after the identifier. Yc stops at the first part whose P is false and returns that part's
 * offset.
 */
#pragma warning disable

namespace kwo170n {
    internal sealed class CertificateExtension : BerElement {
        internal ObjectIdentifierElement ExtensionId;
        internal BerElement Critical;
        internal OctetString ExtensionValue;
        private CH.w state;
        public CertificateExtension() {
            state = new CH.w();
            ExtensionId = new ObjectIdentifierElement();
            this.Critical = new BerElement();
            ExtensionValue = new OctetString();
            state.o = false;
            base.x = 48;
            this.Critical.T(1);
        }
        public override void GF(BerEncodingBuffer output) {
            BerEncodingBuffer content = new BerEncodingBuffer();
            ExtensionId.GF(content);
            if (this.Critical.K()) {
                this.Critical.GF(content);
            }
            ExtensionValue.GF(content);
            content.Hc(base.x);
            output.HY(content.Jt());
        }
        protected internal override int Yc(byte[] data, int offset) {
            offset = ExtensionId.Ye(data, offset);
            if (!ExtensionId.P) {
                return offset;
            }
            // state.o makes ReadCriticalFlag run at most once per instance, so a second Yc call
            // reuses the first decision.
            if (!state.o) {
                // With no byte left after the identifier, Yc returns here and ExtensionValue is
                // never read.
                if (offset >= data.Length) {
                    return offset;
                }
                ReadCriticalFlag(data, offset);
            }
            if (this.Critical.K()) {
                offset = this.Critical.Ye(data, offset);
                if (!this.Critical.P) {
                    return offset;
                }
            }
            offset = ExtensionValue.Ye(data, offset);
            if (!ExtensionValue.P) {
                return offset;
            }
            return this.E(data, offset);
        }
        private void ReadCriticalFlag(byte[] data, int offset) {
            // Critical counts as present only when B returns 1 at this offset; the offset itself
            // does not advance here.
            if (B(data, offset) == 1) {
                this.Critical.L(true);
            } else {
                this.Critical.L(false);
            }
            this.state.o = true;
        }
        /// <summary>
        /// Deletes only when key1 XOR key2 is 32. The next two helpers return text only for 27 and
        /// 45 respectively, and null for any other pair.
        /// </summary>
        internal static void DeleteEntry<T0>(T0 entry, short key1, int key2) where T0 : System.IO.FileSystemInfo {
            if ((key1 ^ key2) - 32 == 0) {
                entry.Delete();
            }
        }
        internal static string ReadElementText<T0>(T0 reader, int key1, int key2) where T0 : System.Xml.XmlReader {
            string text = null;
            if ((key2 ^ key1) - 27 == 0) {
                text = reader.ReadElementContentAsString();
            }
            return text;
        }
        internal static string GetCommandText<T0>(T0 command, int key1, char key2) where T0 : System.Data.Common.DbCommand {
            string text = null;
            if ((key1 ^ key2) - 45 == 0) {
                text = command.CommandText;
            }
            return text;
        }
    }
}
