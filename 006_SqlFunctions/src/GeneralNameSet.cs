/*
 * Encodes a SEQUENCE of GeneralName children, throwing error 222 for any other child type, and has
 * CreateChild return a new GeneralName for decoding. Children go into a scratch stream in list
 * order before the tag is applied.
 */
namespace SqlFunctions {
    internal sealed class GeneralNameSet : Asn1Constructed {
        public GeneralNameSet() {
            Tag = 48; // Universal SEQUENCE tag
        }

        public override void WriteTo(Asn1Stream c) {
            Asn1Stream e = new Asn1Stream();

            for (int g = 0; g < Children.C(); g++) {
                if (!(Children.f(g) is GeneralName)) {
                    throw new AuthException(222, "Type validation error in Extensions.");
                }

                ((GeneralName) Children.f(g)).WriteTo(e);
            }

            e.SetTagValue(Tag);
            c.WriteBlock(e.BuildEncoded());
        }

        protected internal override Asn1Element CreateChild() {
            return new GeneralName();
        }
    }
}
