/*
 * Converts one alternative-name entry between its tagged encoding and a text form, choosing the
 * kind from the low four bits of the tag. Kinds 1, 2 and 6 hold IA5 text, and kind 7 holds a
 * four-byte address written as dotted numbers. Kind 0 holds an other-name value, whose text is
 * extracted for one OID only. Writing supports only kinds 1, 2, 6 and 7 and throws for any other.
 */
namespace SqlFunctions {
    internal sealed class GeneralName : Asn1Element {
        // Writes rfc822Name, dNSName, uniformResourceIdentifier (ia5) and iPAddress (octet).
        internal string TextValue = "";
        internal int TagNumber = 0;

        public GeneralName() {
            Tag = 160; // Represents the type of value.
        }

        public override void WriteTo(Asn1Stream c) {
            Asn1Stream e = new Asn1Stream();

            e.SetTagValue(Tag);
            // For example, a Tag of 135 (0x87) gives 135 & 15 = 7, the address case.
            TagNumber = Tag & 15;
            switch (Tag & 15) {
                case 1:
                case 2:
                case 6:
                    e.WriteBytes(ByteUtils.wy(TextValue));
                    break;
                case 7:
                    // The text must split into exactly four parts. Each part is parsed as an
                    // integer and masked to one byte, so a part of 300 becomes 300 & 255 = 44.
                    string[] g = ByteUtils.n(TextValue, ".");
                    if (g.Length != 4) {
                        throw new AuthException(TextValue + " not supported");
                    }

                    byte[] n = new byte[4];
                    n[0] = (byte) (int.Parse(g[0]) & 255);
                    n[1] = (byte) (int.Parse(g[1]) & 255);
                    n[2] = (byte) (int.Parse(g[2]) & 255);
                    n[3] = (byte) (int.Parse(g[3]) & 255);
                    e.WriteBytes(n);
                    break;
                default:
                    throw new AuthException("SubjectAltName:" + Tag + " not supported.");
            }

            c.WriteBlock(e.BuildEncoded());
        }

        public override int ReadFrom(byte[] c, int e) {
            if (e >= c.Length) {
                return e;
            }

            int g = e;
            Asn1Element n = null;
            int s = ReadByteAt(c, e) & 15;
            TagNumber = s;
            switch (s) {
                case 0:
                    n = new OtherNameValue();
                    break;
                case 1:
                    n = new Asn1Ia5String();
                    break;
                case 2:
                    n = new Asn1Ia5String();
                    break;
                case 6:
                    n = new Asn1Ia5String();
                    break;
                case 7:
                    n = new Asn1OctetString();
                    break;
                default:
                    throw new AuthException("SubjectAltName:" + s + " not supported.");
            }

            // Tag keeps the choice number with bit 128 set, so a leading byte of 160 gives s = 0
            // and Tag = 128.
            Tag = s | 128;
            n.SetTag(ReadByteAt(c, e));
            e = n.ReadFrom(c, e);
            if (!n.Complete) {
                // On an incomplete read, the offset goes back to the entry's first byte.
                e = g;
            } else {
                if (s == 0 && ((OtherNameValue) n).TypeId.Oid.Equals("1.3.6.1.4.1.311.20.2.3")) // Othername.
                {
                    byte[] u = ((OtherNameValue) n).Value.Inner.Content;
                    int v;
                    // The text runs up to the first zero byte or to the end of the content.
                    for (v = 0; v < u.Length && u[v] != 0; v++) {
                    }

                    TextValue = ByteUtils.m(u, 0, v);
                } else if (s == 7) {
                    if (n.Content.Length != 4) {
                        throw new AuthException(446, "Error decoding.");
                    }

                    TextValue = n.Content[0] + "." +
                        n.Content[1] + "." +
                        n.Content[2] + "." +
                        n.Content[3];
                } else {
                    TextValue = ByteUtils.R(n.Content);
                }

                HeaderLength = n.HeaderLength;
                ContentLength = n.ContentLength;
                e = ReadEndOfContents(c, e);
            }

            return e;
        }
    }
}
