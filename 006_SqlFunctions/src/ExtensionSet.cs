/*
 * Encodes a SEQUENCE of Extension children, rejecting any other child type with error 222, and has
 * CreateChild return a new Extension for decoding. Children are written into a scratch stream in
 * list order and then wrapped.
 */
namespace SqlFunctions {
    internal sealed class ExtensionSet : Asn1Constructed {
        public ExtensionSet() {
            Tag = 48; // Universal SEQUENCE tag
        }

        public override void WriteTo(Asn1Stream c) {
            Asn1Stream e = new Asn1Stream();

            for (int g = 0; g < Children.C(); g++) {
                if (!(Children.f(g) is Extension)) {
                    throw new AuthException(222, "Type validation error in Extensions.");
                }

                ((Extension) Children.f(g)).WriteTo(e);
            }

            e.SetTagValue(Tag);
            c.WriteBlock(e.BuildEncoded());
        }

        protected internal override Asn1Element CreateChild() {
            return new Extension();
        }
    }
}
