/*
 * Base for expression nodes that a visitor can walk. WF does nothing here, and subclasses supply
 * ns, nh and WG.
 */
namespace kwo170n
{
    public abstract class ERQ: SqlExpressionNode, ISqlVisitable
    {
        protected override void WF(SqlExpressionNode other)
        {
        }

        public abstract bool ns();

        public abstract void nh();

        public abstract void WG(nSg visitor);

        internal sealed class w
        {
            internal StatementTable o;
        }
    }
}
