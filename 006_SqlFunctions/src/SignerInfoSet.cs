/*
 * Encodes a SET (tag 49) of SignerInfo children, rejecting other child types with error 222, and
 * has CreateChild supply a new SignerInfo as the decoded child type. Children are written into a
 * scratch stream in list order and then wrapped.
 */
namespace SqlFunctions {
    internal sealed class SignerInfoSet : Asn1Constructed {
        public SignerInfoSet() {
            Tag = 49; // Universal SET tag
        }

        public override void WriteTo(Asn1Stream c) {
            Asn1Stream e = new Asn1Stream();
            for (int g = 0; g < Children.C(); g++) {
                if (!(Children.f(g) is SignerInfo)) {
                    throw new AuthException(222, "Type validation error in SignerInfos.");
                }

                ((SignerInfo) Children.f(g)).WriteTo(e);
            }

            e.SetTagValue(Tag);
            c.WriteBlock(e.BuildEncoded());
        }

        protected internal override Asn1Element CreateChild() {
            Asn1Element c = new SignerInfo();
            return c;
        }
    }
}
