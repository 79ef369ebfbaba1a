/*
 * Wraps an EFC source in a leaf node that has no child expressions. WG hands this node itself to
 * the visitor, and i returns the wrapped source. nY builds a new node around the same EFC instance
 * rather than a copy of it.
 */
namespace kwo170n
{
    public sealed class ERO: ERQ
    {
        private FQS.A components = new FQS.A();

        /// <summary>
        /// This node never folds: np is always false and nn always returns SqlLiteral.L().
        /// </summary>
        public ERO(EFC source)
        {
            this.components.Q = source;
        }

        public override void WG(nSg visitor)
        {
            visitor.kt((ERQ)this);
        }

        public override bool np()
        {
            bool result = false;
            return result;
        }

        public override SqlLiteral nn()
        {
            SqlLiteral result = SqlLiteral.L();
            return result as SqlLiteral;
        }

        public override bool ns()
        {
            bool result = false;
            return result;
        }

        /// <summary>
        /// There are no child nodes, so there is nothing to forward.
        /// </summary>
        public override void nh()
        {
        }

        public EFC i()
        {
            return this.components.Q as EFC;
        }

        public override object nY()
        {
            ERO sd = new ERO(this.i());
            return sd;
        }
    }
}
