/*
 * Maps one general-name choice between its encoded form and a string Value. The choice number is
 * the low four bits of x, or of B on decode, and is stored in NameType. Choices 1, 2 and 6 are
 * handled as text, 7 as a four-byte dotted address, and 0 on decode through OtherName. Ye is
 * overridden as a whole: it builds the inner element for the choice, then calls E.
 */
#pragma warning disable

namespace kwo170n {
    internal sealed class GeneralName : BerElement {
        internal string Value = "";
        internal int NameType = 0;
        public GeneralName() {
            // 160 & 15 is 0, so calling GF on an instance whose x was not reset by Ye throws the
            // not-supported error.
            x = 160;
        }
        public override void GF(BerEncodingBuffer output) {
            BerEncodingBuffer content = new BerEncodingBuffer();
            content.Hc(x);
            this.NameType = x & 15;
            int nameType = x & 15;
            switch (nameType) {
            case 1:
            case 2:
            case 6:
                content.HO(TextByteUtil.HP(Value));
                break;
            case 7:
                string[] parts = TextByteUtil.Bv(Value, ".") as string[];
                // The result of Bv must have exactly four entries; any other count throws, with
                // Value in the message.
                if (parts.Length != 4) {
                    throw new CodedException(TwoPartConcatProxy.B<string, string>(Value, " not supported", 'ʼ', 684));
                }
                byte[] address = new byte[4];
                // Each part goes through aR.h and only its low eight bits are kept, so a result of
                // 256 would become 0.
                address[0] = (byte)(aR.h<string>(parts[0], 'ű', 'ė') & 255);
                address[1] = (byte)(aR.h<string>(parts[1], '»', 'Ý') & 255);
                address[2] = (byte)(aR.h<string>(parts[2], '̗', 'ͱ') & 255);
                address[3] = (byte)(aR.h<string>(parts[3], 'ư', 'ǖ') & 255);
                content.HO(address);
                break;
            case 0:
            case 8:
            default:
                throw new CodedException(string.Concat("SubjectAltName:", x, " not supported."));
            }
            output.HY(content.Jt());
        }
        public override int Ye(byte[] data, int offset) {
            if (offset >= data.Length) {
                return offset;
            }
            int start = offset;
            BerElement inner = null;
            // The low four bits pick the choice; for example, if B returns 130, nameType is 2.
            int nameType = B(data, offset) & 15;
            this.NameType = nameType;
            // Choices without a case of their own are read as plain elements.
            switch (nameType) {
            case 0:
                inner = new OtherName();
                break;
            case 1:
                inner = new Ia5StringElement();
                break;
            case 2:
                inner = new Ia5StringElement();
                break;
            case 6:
                inner = new Ia5StringElement();
                break;
            case 7:
                inner = new OctetString();
                break;
            default:
                inner = new BerElement();
                break;
            }
            // x is rebuilt as the choice number with bit 128 set, so choice 7 gives 135; inner.T
            // gets the raw value B returned.
            x = nameType | 128;
            inner.T(B(data, offset));
            offset = inner.Ye(data, offset);
            if (!inner.P) {
                return start;
            }
            if (nameType == 0 && StringEqualsProxy.Q<string, string>(((OtherName)inner).TypeId.R, "1.3.6.1.4.1.311.20.2.3", 12, 54)) {
                byte[] raw = ((OtherName)inner).Value.b.t as byte[];
                int length = 0;
                // Value keeps the bytes up to the first zero or the end; for example, bytes 97,
                // 98, 0, 99 give a length of 2.
                while (length < raw.Length && raw[length] != 0) {
                    length++;
                }
                Value = TextByteUtil.Sc(raw, 0, length);
            } else if (nameType == 7) {
                if (inner.t.Length != 4) {
                    throw new CodedException(446, "Error decoding.");
                }
                // The seven items alternate the four byte values, each 0 to 255, with dot strings.
                // For example, bytes 192, 168, 0, 1 give 192 . 168 . 0 . 1 before
                // SystemCertificateStore.B is applied.
                object[] parts = new object[7];
                parts[0] = inner.t[0] & 255;
                parts[1] = ".";
                parts[2] = inner.t[1] & 255;
                parts[3] = ".";
                parts[4] = inner.t[2] & 255;
                parts[5] = ".";
                parts[6] = inner.t[3] & 255;
                this.Value = SystemCertificateStore.B(parts, '[', 127);
            } else {
                Value = TextByteUtil.Hi(inner.t);
            }
            q = inner.q;
            m = inner.m;
            offset = this.E(data, offset);
            return offset;
        }
        internal static System.Data.DataTable GetSchemaTable<T0, T1>(T1 connection, T0 collectionName, short key1, char key2) where T0 : class where T1 : System.Data.Common.DbConnection {
            System.Data.DataTable table = null;
            // Returns the schema table only when key1 XOR key2 is 45, else null; casting a
            // non-string collectionName to string throws.
            if ((key2 ^ key1) - 45 == 0) {
                table = connection.GetSchema((string)(object)collectionName);
            }
            return table;
        }
    }
}
