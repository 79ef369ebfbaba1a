/*
 * Node for a COMMIT statement that has no operands. The parser constructor consumes the COMMIT
 * keyword, then requires the next token to pass its L() check, and otherwise throws a
 * QueryException that names the token's G. nY copies through WM.
 */
namespace kwo170n
{
    public class ERa: ERE
    {
        public ERa(njv context): base(context)
        {
        }

        /// <summary>
        /// This node has nothing to visit.
        /// </summary>
        public override void WG(nSg visitor)
        {
        }

        public ERa(EgS parser, njv context): base(context)
        {
            parser.N("COMMIT");
            Egd result = (Egd)parser.S();
            if(result.L() == false)
            {
                throw Asn1Codec.ErrorFactory2.Y("QueryException", "Unexpected token encountered: [{0}].",
                    new object[] { result.G });
            }
        }

        public override object nY()
        {
            ERa local = new ERa(null);
            local.WM(this);
            return local as ERa;
        }

        protected override void WM(ERE other)
        {
            base.WM(other);
        }
    }
}
