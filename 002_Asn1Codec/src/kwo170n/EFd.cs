/*
 * Statement node whose parsing drops one token, requires FROM, reads the table name, and then
 * reads an optional WHERE condition into the inherited R. ParseTable rejects a statement that has
 * already ended and a WHERE where the name should be. nU and Wj read and replace R. nY copies
 * through the context constructor and WM, which clones R.
 */
namespace kwo170n
{
    public class EFd : ERE
    {
        public override void WG(nSg visitor)
        {
        }

        public override ERQ nU()
        {
            return (ERQ)R;
        }

        public override void Wj(ERQ condition)
        {
            R = condition;
        }

        public EFd(EgS parser, njv context)
        : base(context)
        {
            parser.S();
            parser.u("FROM");
            ParseTable(parser);
            ParseWhere(parser);
        }

        public EFd(njv context)
        : base(context)
        {
        }

        public override object nY()
        {
            EFd copy = new EFd((njv)null);
            copy.WM(this);
            return copy;
        }

        protected override void WM(ERE source)
        {
            base.WM(source);
            EFd other = (EFd)source;
            R = other.R == null ? null : (ERQ)other.R.nY();
        }

        private void ParseWhere(EgS parser)
        {
            // A condition is parsed only when the next token is WHERE; otherwise R keeps its
            // current value.
            Egd next = (Egd)parser.g();
            if (EwT.t<object, object>(next, "WHERE", 426, 407))
            {
                R = Edd.v(parser, (ERE)this);
            }
        }

        /// <summary>
        /// Both checks look at the next token from g() before Edd.L reads the name.
        /// </summary>
        private void ParseTable(EgS parser)
        {
            Egd next = (Egd)parser.g();
            if (next.L())
            {
                throw parser.m(Asn1Codec.ErrorFactory2.Format("Expected table name but statement ended prematurely.", new object[0]));
            }

            if (EwT.t<object, object>(next, "WHERE", 210, 239))
            {
                throw parser.m(Asn1Codec.ErrorFactory2.Format("Expected table name before WHERE keyword.", new object[0]));
            }

            // parts[2] becomes the object name and is passed as both of the last two
            // StatementTable arguments.
            string[] parts = (string[])Edd.L(parser, f());
            commandObjectName = parts[2];
            commandTable = new StatementTable(parts[0], parts[1], commandObjectName, commandObjectName);
        }
    }
}
