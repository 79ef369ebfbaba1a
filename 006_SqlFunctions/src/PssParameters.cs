/*
 * Holds four parameters, each wrapped in its own context tag: 160, 161, 162 and 163. The
 * constructor presets the hash OID that Mgf1Algorithm also uses, a salt length of 20 and a trailer
 * of 1. Reading picks up only the wrappers actually present, in that order, and decodes each one's
 * content into the matching field. Writing leaves out either algorithm wrapper whenever its hash
 * OID equals the preset one, but always writes the salt length and the trailer.
 */
namespace SqlFunctions {
    internal sealed class PssParameters : Asn1Element {
        // Allow for a full fledged RSASSA-PSS-params sequence including the parameter numbers:
        internal AlgorithmIdentifier HashAlgorithm = new AlgorithmIdentifier(); // hashAlgorithm
        internal Mgf1Algorithm MaskGenAlgorithm = new Mgf1Algorithm(); // maskGenAlgorithm
        internal Asn1Integer SaltLength = new Asn1Integer(); // saltLength
        internal Asn1Integer TrailerField = new Asn1Integer(); // trailerField

        public
        PssParameters() {
            HashAlgorithm.ObjectId.Oid = "1.3.14.3.2.26";
            HashAlgorithm.Parameters.SetDefinite(false); // These are assumed to have NULL objects always.
            SaltLength.Value = 20;
            TrailerField.Value = 1;

            Tag = 48; // Universal Classification SEQUENCE
        }

        protected internal override int ReadContent(byte[] c, int g) {
            Asn1Element r;
            // hashAlgorithm:
            if (ReadByteAt(c, g) == 160) {
                // Each wrapper is read as a bare element and its content is decoded separately, so
                // an absent tag leaves the preset value in place.
                r = new Asn1Element();
                r.SetTag(160);
                g = r.ReadFrom(c, g);
                HashAlgorithm.Decode(r.Content);
            }

            // maskGenAlgorithm:
            if (ReadByteAt(c, g) == 161) {
                r = new Asn1Element();
                r.SetTag(161);
                g = r.ReadFrom(c, g);
                MaskGenAlgorithm.Decode(r.Content);
            }

            // saltLength:
            if (ReadByteAt(c, g) == 162) {
                r = new Asn1Element();
                r.SetTag(162);
                g = r.ReadFrom(c, g);
                SaltLength.Decode(r.Content);
            }

            // trailerField:
            if (ReadByteAt(c, g) == 163) {
                r = new Asn1Element();
                r.SetTag(163);
                g = r.ReadFrom(c, g);
                TrailerField.Decode(r.Content);
            }

            // Complete is set however many of the four wrappers were present.
            Complete = true;
            return g;
        }

        public override void WriteTo(Asn1Stream c) {
            Asn1Stream e = new Asn1Stream(), r;
            // Only a hash OID that differs from the preset one is written, so a default hash adds
            // no [0] wrapper.
            if (HashAlgorithm != null && !HashAlgorithm.ObjectId.Oid.Equals("1.3.14.3.2.26")) {
                r = new Asn1Stream();
                HashAlgorithm.WriteTo(r);
                r.SetTagValue(160);
                e.WriteBlock(r.BuildEncoded()); // 0xA0
            }

            // The mask algorithm is judged by its nested hash OID alone; its own OID is not
            // compared.
            if (MaskGenAlgorithm != null && MaskGenAlgorithm.HashAlgorithm != null && !MaskGenAlgorithm.HashAlgorithm.ObjectId.Oid.Equals("1.3.14.3.2.26")) {
                r = new Asn1Stream();
                MaskGenAlgorithm.WriteTo(r);
                r.SetTagValue(161);
                e.WriteBlock(r.BuildEncoded()); // 0xA1
            }

            r = new Asn1Stream();
            SaltLength.WriteTo(r);
            r.SetTagValue(162);
            e.WriteBlock(r.BuildEncoded()); // 0xA2

            r = new Asn1Stream();
            TrailerField.WriteTo(r);
            r.SetTagValue(163);
            e.WriteBlock(r.BuildEncoded()); // 0xA3

            // Now we know the constructed length of the sequence; set it in the tag:
            e.SetTagValue(Tag);
            c.WriteBlock(e.BuildEncoded());
        }
    }
}
