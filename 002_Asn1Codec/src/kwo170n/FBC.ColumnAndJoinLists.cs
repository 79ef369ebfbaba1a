namespace kwo170n
{
    internal abstract partial class XmppEvents
    {
        internal sealed class r
        {
            internal ERv<ERT> C;

            internal ERv<EvdeFen.Sql.SqlJoin> x;

            internal r() : base()
            {
            }
        }
    }
}
