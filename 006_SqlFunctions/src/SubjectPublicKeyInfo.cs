/*
 * Models a SEQUENCE of an algorithm identifier and a public-key bit string. After both are read,
 * the bit string's content without its leading unused-bits byte is parsed into ParsedKey according
 * to the algorithm OID. The result is an RsaPublicKey2, an integer, or a bit string holding the
 * bytes. Writing emits only the algorithm and the bit string.
 */
namespace SqlFunctions {
    internal sealed class SubjectPublicKeyInfo : Asn1Element {
        internal AlgorithmBase Algorithm = new AlgorithmBase();

        internal Asn1BitString PublicKey = new Asn1BitString(); // The SubjectPublicKey

        // The following field need not be written, since it is derived from the algorithm identifier
        internal Asn1Element ParsedKey = null; // Will store the Rsa, Dss, or Ec public key.

        public
        SubjectPublicKeyInfo() {
            base.Tag = 48; // Universal SEQUENCE tag
        }

        public override void WriteTo(Asn1Stream c) {
            Asn1Stream e = new Asn1Stream();
            Algorithm.WriteTo(e);
            PublicKey.WriteTo(e);
            e.SetTagValue(base.Tag);
            c.WriteBlock(e.BuildEncoded());
        }

        protected internal override int ReadContent(byte[] c, int e) {
            e = Algorithm.ReadFrom(c, e);
            int s;
            if (!Algorithm.Complete) {
                s = e;
            } else {
                e = PublicKey.ReadFrom(c, e);
                if (!PublicKey.Complete) {
                    s = e;
                } else {
                    byte[] g = PublicKey.Content;
                    // The first content byte is the unused-bit count and must be 0; a null, empty
                    // or non-zero-led payload throws 225.
                    if (g == null || g.Length == 0 || g[0] != 0) {
                        throw new AuthException(225, "Unrecognized public key format.");
                    }

                    // Create a buffer, removing the first byte containing the zero unused bits:
                    byte[] n = new byte[g.Length - 1];
                    // For example, content of 16 bytes gives a 15-byte buffer copied from index 1
                    // onward.
                    ArrayUtils.g(g, 1, n, 0, n.Length);
                    if (Algorithm.ObjectId.Oid.Equals("1.2.840.113549.1.1.1")) {
                        ParsedKey = new RsaPublicKey2();
                        ParsedKey.ReadFrom(n, 0);
                    } else if (Algorithm.ObjectId.Oid.Equals("1.2.840.10040.4.1")) {
                        ParsedKey = new Asn1IntegerBytes();
                        ParsedKey.ReadFrom(n, 0);
                    } else if (Algorithm.ObjectId.Oid.Equals("1.2.840.10045.2.1")) {
                        // This branch keeps the bytes in a bit string without parsing them
                        // further.
                        ParsedKey = new Asn1BitString(n);
                    } else {
                        // Any other OID throws 225 even though the bit string itself was read.
                        throw new AuthException(225,
                            "Unrecognized public key format.");
                    }

                    e = ReadEndOfContents(c, e);
                    s = e;
                }
            }

            return s;
        }
    }
}
