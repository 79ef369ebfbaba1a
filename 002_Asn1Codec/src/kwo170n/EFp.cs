/*
 * Statement node holding one text value, which K returns. The text is given directly, or when
 * parsing it is taken from the token after a dropped one, followed by a call to Edd.J. nY and WM
 * copy the base state and the text into a new instance, and WG visits nothing.
 */
namespace kwo170n
{
    public class EFp : ERE
    {
        private EdY.SharedText state = new EdY.SharedText();

        public EFp(string text, njv context)
        : base(context)
        {
            state.F = text;
        }

        public EFp(EgS parser, njv context)
        : base(context)
        {
            parser.S();
            state.F = parser.S().G;
            Edd.J(this, parser);
        }

        private EFp(njv context)
        : base(context)
        {
        }

        public override void WG(nSg visitor)
        {
        }

        public string K()
        {
            return state.F;
        }

        public override object nY()
        {
            EFp copy = new EFp((njv)null);
            copy.WM(this);
            return copy;
        }

        protected override void WM(ERE source)
        {
            base.WM(source);
            EFp other = (EFp)source;
            state.F = other.state.F;
        }
    }
}
