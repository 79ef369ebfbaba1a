namespace kwo170n
{
    internal abstract partial class XmppEvents
    {
        internal sealed class r
        {
            internal CloneableList<SqlExpressionNode> C;

            internal CloneableList<EvdeFen.Sql.SqlJoin> x;

            internal r() : base()
            {
            }
        }
    }
}
