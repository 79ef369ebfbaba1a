/*
 * Rewrites result-set column descriptors so that each alias comes from ColumnResolver when top is
 * positive or showProc is set, and otherwise passes the columns through unchanged. Each column is
 * copied field by field, replacing only the alias, and the aliases map gathers names already
 * produced so that later columns are resolved against them. TransformRow leaves rows untouched.
 */
using EvdeFen.Sql;

namespace Asn1Codec
{
    internal sealed class ColumnTransformer : ConnectionSettings2
    {
        private int top;
        private bool showProc;

        public ColumnTransformer(int top, bool showProc)
        {
            this.top = top;
            this.showProc = showProc;
        }

        public void TransformColumns(TransformEventArgs e)
        {
            // When top is zero or negative and showProc is false, no copies are made and
            // TransformedColumns shares the original array.
            if (top > 0 || showProc)
            {
                e.TransformedColumns = new ColumnInfo[e.Columns.Length];
                TypedHashtable<string, string> aliases = new TypedHashtable<string, string>();
                SqlTable table = new SqlTable("");
                for (int i = 0; i < e.Columns.Length; i++)
                {
                    ColumnInfo c = e.Columns[i];
                    // An existing alias takes precedence over the column name as the name to
                    // resolve.
                    string sourceColumn = (c.GetColumnAlias() ?? c.GetColumnName());
                    string alias = ColumnResolver.ResolveColumnName(aliases, table, sourceColumn, top, showProc);
                    e.TransformedColumns[i] = new ColumnInfo(
                        c.GetOrdinal(), c.GetId(), c.GetCatalogName(), c.GetSchemaName(), c.GetTableName(), c.GetTableAlias(), c.GetColumnName(), alias,
                        c.GetDataType(), c.GetColumnSize(), c.GetPrecision(), c.GetScale(), c.GetDataTypeName(), c.GetIsDbGenerated(), c.GetIsOwnedByDB(),
                        c.GetIsHidden(), c.GetIsNullable(), c.GetIsReadonly(), c.GetIsKey(), c.GetIsAutoIncrement(),c.GetDescription(), c.GetReference(),
                        c.GetExtraInfo());

                    // The entry is stored only after resolving, so it affects later columns, not
                    // the current one.
                    aliases.Put(table.GetFullName() + "[" + StringUtil.Rl(alias) + "]", alias);
                }
            }
            else
                e.TransformedColumns = e.Columns;
        }

        public void TransformRow(TransformEventArgs e)
        {
        }
    }
}
