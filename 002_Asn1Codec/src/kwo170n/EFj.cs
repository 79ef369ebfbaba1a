/*
 * Statement node that names a table and carries one text value in an EdY.SharedText state, which
 * r() returns. It is built either from a table name and text, or by parsing: one token is dropped,
 * the E() token gives the table name, the next S() token gives the text, and then Edd.J is called.
 * nY copies through a private context constructor and WM, and WG does nothing.
 */
namespace kwo170n
{
    public class EFj : ERE
    {
        private EdY.SharedText state = new EdY.SharedText();

        public EFj(string tableName, string text, njv context)
        : base(context)
        {
            commandObjectName = tableName;
            commandTable = new StatementTable(commandObjectName);
            state.F = text;
        }

        public EFj(EgS parser, njv context)
        : base(context)
        {
            parser.S();
            // The table name comes from E(), while the text is read afterwards with S().
            commandObjectName = parser.E().G;
            commandTable = new StatementTable(commandObjectName);
            state.F = parser.S().G;
            Edd.J(this, parser);
        }

        private EFj(njv context)
        : base(context)
        {
        }

        public string r()
        {
            return state.F;
        }

        public override object nY()
        {
            EFj copy = new EFj((njv)null);
            copy.WM(this);
            return copy;
        }

        protected override void WM(ERE source)
        {
            base.WM(source);
            EFj other = (EFj)source;
            state.F = other.state.F;
        }

        public override void WG(nSg visitor)
        {
        }

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct adk
        {
            internal nvF[] A;
        }
    }
}
