/*
 * Re-points every column reference that has a table at a new StatementTable built from the stored
 * table's N() value. The column keeps its f() value, and also its P() value when nb() holds.
 * Columns without a table are kept, and a null stored table leaves qualified columns with no
 * table.
 */
namespace kwo170n
{
    internal sealed class TableQualifier : ExpressionRewriter
    {
        protected internal TableQualifier(StatementTable b)
        {
            this.table = b;
        }

        protected internal override ERj Rewrite(EFg b)
        {
            SqlExpressionNode result = b;
            object currentTable = b.no();
            if (currentTable != null)
            {
                StatementTable targetTable = null;
                if (this.table != null)
                {
                    targetTable = new StatementTable(this.table.N());
                }
                if (b.nb())
                {
                    result = new EFg(targetTable, ((ERj) b).f(), b.P());
                }
                else
                {
                    result = new EFg(targetTable, ((ERj) b).f());
                }
            }
            return result as ERj;
        }
    }
}
