/*
 * Points column references at a single table alias. Each general column that names a table is
 * rebuilt against a new SqlTable made from only the stored table's alias, keeping its column name
 * and alias. Columns without a table are left as they are, and a null stored table leaves the
 * rebuilt column with no table.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
    internal sealed class TableAliasRebinder : SqlExpressionRewriter {
        private SqlTable table;

        protected internal TableAliasRebinder(SqlTable c) {
            table = c;
        }

        protected internal override SqlColumn RewriteGeneralColumn(SqlGeneralColumn c) {
            SqlColumn e = c;
            SqlTable g = c.GetTable();
            SqlTable i;
            SqlColumn l;
            bool m = g == null;
            if (!m) {
                i = null;
                m = table == null;
                if (!m) {
                    i = new SqlTable(table.GetAlias());
                }

                m = !c.HasAlias();
                if (!m) {
                    e = new SqlGeneralColumn(i, c.GetColumnName(), c.GetAlias());
                } else {
                    e = new SqlGeneralColumn(i, c.GetColumnName());
                }
            }

            l = e;
            return l;
        }
    }
}
