/*
 * Root of the expression tree. Nodes report folding through np, give the folded literal through
 * nn, copy themselves through nY, and carry R and x.
 */
namespace kwo170n
{
    public abstract class SqlExpressionNode: ICopyable
    {
        internal BoundColumnInfo R;
        internal SqlLiteral x;
        public abstract bool np();
        public abstract SqlLiteral nn();
        public abstract object nY();

        protected SqlExpressionNode()
        { 
        }

        protected abstract void WF(SqlExpressionNode other);
    }
}
