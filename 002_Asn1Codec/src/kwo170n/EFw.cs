/*
 * Statement node holding one text value, which a() returns. The text is given directly, or when
 * parsing it is taken from the token after a dropped one, followed by a call to Edd.J. nY and WM
 * copy the base state and the text into a new instance, and WG does nothing.
 */
namespace kwo170n
{
    public class EFw : ERE
    {
        private EdY.SharedText state = new EdY.SharedText();

        public EFw(string text, njv context)
        : base(context)
        {
            state.F = text;
        }

        public EFw(EgS parser, njv context)
        : base(context)
        {
            parser.S();
            state.F = parser.S().G;
            Edd.J(this, parser);
        }

        private EFw(njv context)
        : base(context)
        {
        }

        public string a()
        {
            return state.F;
        }

        public override void WG(nSg visitor)
        {
        }

        public override object nY()
        {
            EFw copy = new EFw((njv)null);
            copy.WM(this);
            return copy;
        }

        protected override void WM(ERE source)
        {
            base.WM(source);
            EFw other = (EFw)source;
            state.F = other.state.F;
        }
    }
}
