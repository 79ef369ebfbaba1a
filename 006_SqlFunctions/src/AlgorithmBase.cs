namespace SqlFunctions {
    /// <summary>
    /// AlgorithmIdentifier SEQUENCE: the algorithm's object identifier and its parameters, a NULL
    /// element unless a subclass puts another element there; parameters marked not definite are
    /// left out.
    /// </summary>
    internal class AlgorithmBase : Asn1Element {
        internal Asn1ObjectIdentifier ObjectId = new Asn1ObjectIdentifier();

        internal Asn1Element Parameters = new Asn1Element();

        public AlgorithmBase() {
            Tag = 48; // Universal SEQUENCE tag
            Parameters.SetCheckTag(false);
        }

        public override void WriteTo(Asn1Stream c) {
            Asn1Stream e = new Asn1Stream();
            ObjectId.WriteTo(e);
            if (Parameters.IsDefinite()) {
                Parameters.WriteTo(e);
            }
            e.SetTagValue(Tag);
            c.WriteBlock(e.BuildEncoded());
        }

        protected internal override int ReadContent(byte[] c, int e) {
            e = ObjectId.ReadFrom(c, e);
            if (!ObjectId.Complete) {
                return e;
            }
            // The parameters are absent when the identifier fills the content, or when the
            // end-of-contents marker follows it.
            if (Indefinite) {
                if (e + 1 >= c.Length) {
                    return e;
                }
                if (ReadByteAt(c, e) == 0 && ReadByteAt(c, e + 1) == 0) {
                    Parameters.SetDefinite(false);
                }
            } else if (ObjectId.HeaderLength + ObjectId.ContentLength >= ContentLength) {
                Parameters.SetDefinite(false);
            }
            if (Parameters.IsDefinite()) {
                // RSASSA-PSS carries its hash, mask and salt parameters.
                if (ObjectId.Oid.Equals("1.2.840.113549.1.1.10") && !(Parameters is PssParameters)) {
                    Parameters = new PssParameters();
                }
                e = Parameters.ReadFrom(c, e);
                if (!Parameters.Complete) {
                    return e;
                }
                if (!Parameters.CheckTag) {
                    Parameters.AdoptDecodedTag();
                }
            }
            return ReadEndOfContents(c, e);
        }
    }
}
