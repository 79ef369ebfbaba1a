/*
 * Rewrites table references in a parsed SQL statement. It can fill in a default catalog and
 * schema, drop the catalog or schema qualifier when its flag bit is cleared, and shorten table
 * names longer than a set limit. The setters configure the walk; Visit(SqlTable) acts only on
 * tables in the TABLE clause and rebuilds one only when something changed. Visit(SqlColumn) runs
 * the same rewriter over a clone of each subquery column's query.
 */
using EvdeFen.Sql;

namespace Asn1Codec {
    internal sealed partial class TableNameRewriter : SqlModifier {
        /// <summary>
        /// Bit values for SetFlags that combine, so AllFlags is 1 | 2 | 4.
        /// </summary>
        public const int NameFlag = 1;

        public const int SchemaFlag = 2;

        public const int CatalogFlag = 4;

        public const int AllFlags = 7;

        private int maxNameLength;

        private string defaultSchema;

        public TableNameRewriter() {
            // A limit of -1 leaves names untouched, because Visit only shortens a name when the
            // limit is above zero; flags start at 7, so catalog and schema are both kept.
            maxNameLength = -1;
            dgk = 7;
            P = null;
            defaultSchema = null;
        }

        public void SetMaxNameLength(int length) {
            maxNameLength = length;
        }

        public void SetFlags(int flags) {
            dgk = flags;
        }

        public void SetCatalog(string catalog) {
            P = catalog;
        }

        public void SetSchema(string schema) {
            defaultSchema = schema;
        }

        protected override SqlTable Visit(SqlTable table) {
            if (_clause == SqlModifier.CLAUSE_TYPE.TABLE) {
                string catalog = null;
                string originalCatalog = table.GetCatalog();
                // With bit 4 cleared, catalog stays null and the rebuilt table has no catalog;
                // with it set, a table with no catalog takes the value given to SetCatalog.
                if ((dgk & 4) > 0) {
                    catalog = originalCatalog;
                    if (catalog == null) {
                        catalog = P;
                    }
                }
                string schema = null;
                string originalSchema = table.GetSchema();
                // Bit 2 works the same way for the schema: with flags 4, a table written
                // sales.orders gets a null schema, and a table with no schema gets the SetSchema
                // value only when bit 2 is set.
                if ((dgk & 2) > 0) {
                    schema = originalSchema;
                    if (schema == null) {
                        schema = defaultSchema;
                    }
                }
                string name = table.GetName();
                string newName = name;
                // The length is measured with ValueHelper.MeasureStringLength, and the name is cut
                // to maxNameLength starting from its beginning.
                if (maxNameLength > 0 && newName != null && ValueHelper.MeasureStringLength(newName, 568, 557) > maxNameLength) {
                    newName = ByteConverter.Substring(newName, 0, maxNameLength);
                }
                // A new SqlTable is built only when catalog, schema or name differ by
                // StringUtil.ru; otherwise the original table object is passed on.
                bool flag = false;
                if (!StringUtil.ru(originalCatalog, catalog) || !StringUtil.ru(originalSchema, schema) || !StringUtil.ru(name, newName)) {
                    flag = true;
                }
                if (flag) {
                    // If the table had no alias, its original name becomes the alias, so the table
                    // can still be referred to by its old name after truncation or
                    // requalification.
                    table = new SqlTable(
                        catalog,
                        schema,
                        newName,
                        (table.HasAlias() ? table.GetAlias() : name),
                        table.GetJoin(),
                        table.GetNestedJoin(),
                        table.GetQuery(),
                        table.GetTableValueFunction());
                }
            }
            return base.Visit(table);
        }

        protected override SqlColumn Visit(SqlColumn column) {
            // The subquery is cloned and passed through this same rewriter; the column is
            // replaced, keeping its alias, only when Modify returns true.
            if (column is SqlSubQueryColumn) {
                SqlQueryStatement sqlQueryStatement = (SqlQueryStatement)((SqlSubQueryExpression)column.GetExpr()).GetQuery().Clone();
                if (Modify(new SqlParser(sqlQueryStatement))) {
                    column = new SqlSubQueryColumn(column.GetAlias(), new SqlSubQueryExpression(sqlQueryStatement));
                }
            }
            return base.Visit(column);
        }
    }
}
