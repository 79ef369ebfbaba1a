/*
 * Rewrites parsed SQL statements as the SqlModifier visitor walks them. TableNameRewriter works on
 * tables in the table clause. It keeps or fills in catalog and schema according to bit flags, and
 * it runs itself again on each subquery column. ColumnRewriter keeps an ordered list of rules. For
 * each column it works out a clause scope, resolves the column's table through the statement, and
 * applies every matching rule before passing the column to the base visitor. Both rule kinds share
 * the ColumnRule pair of Matches and RewriteColumn.
 */
using System;
using EvdeFen.Sql;
namespace SqlFunctions
{
    /// <summary>
    /// Rebuilds table nodes so that their catalog, schema and name follow the flags, overrides and
    /// length limit below.
    /// </summary>
    internal sealed class TableNameRewriter : SqlModifier
    {
        /// <summary>
        /// Names longer than a value above zero are cut to that many characters. The constructor
        /// sets -1, which skips the cut.
        /// </summary>
        private int maxNameLength;
        /// <summary>
        /// Bit 4 keeps the table's catalog and bit 2 keeps its schema. A part whose bit is clear is
        /// set to null. The default of 7 has both bits set.
        /// </summary>
        private int matchFlags;
        /// <summary>
        /// Used only when bit 4 is set and the table has no catalog of its own. schemaOverride
        /// works the same way for bit 2.
        /// </summary>
        private String catalogOverride;
        private String schemaOverride;
        public TableNameRewriter()
        {
            maxNameLength = -1;
            matchFlags = 7;
            catalogOverride = null;
            schemaOverride = null;
        }
        /// <summary>
        /// For example, flags 2 clears bit 4, so newCatalog stays null. A table with catalog "c"
        /// then differs and is rebuilt with no catalog.
        /// </summary>
        public void SetMatchFlags(int flags)
        {
            matchFlags = flags;
        }
        public void SetCatalogOverride(String catalog)
        {
            catalogOverride = catalog;
        }
        public void SetSchemaOverride(String schema)
        {
            schemaOverride = schema;
        }
        /// <summary>
        /// Only tables met in the table clause are rewritten. Every table, changed or not, still
        /// goes to the base visitor.
        /// </summary>
        protected override SqlTable Visit(SqlTable table)
        {
            String newCatalog;
            String catalog;
            String newSchema;
            String schema;
            String name;
            String newName;
            bool changed;
            SqlTable result;
            if (_clause == CLAUSE_TYPE.TABLE)
            {
                newCatalog = null;
                catalog = table.GetCatalog();
                // Trace: with bit 4 set, catalog null and catalogOverride "x", newCatalog becomes
                // "x", so the table is rebuilt with that catalog.
                if ((matchFlags & 4) > 0)
                {
                    newCatalog = catalog;
                    if (newCatalog == null)
                    {
                        newCatalog = this.catalogOverride;
                    }
                }
                newSchema = null;
                schema = table.GetSchema();
                if ((matchFlags & 2) > 0)
                {
                    newSchema = schema;
                    if (newSchema == null)
                    {
                        newSchema = schemaOverride;
                    }
                }
                name = table.GetName();
                newName = name;
                if (maxNameLength > 0)
                {
                    if (newName != null && newName.Length > maxNameLength)
                    {
                        newName = newName.Substring(0, maxNameLength);
                    }
                }
                changed = false;
                // The parts are compared without regard to case. A new node is built only when a
                // catalog, schema or name really changes, not when only the letter case differs.
                if (!Utilities.EqualsIgnoreCase(catalog, newCatalog) || !Utilities.EqualsIgnoreCase(schema, newSchema) || !Utilities.EqualsIgnoreCase(name, newName))
                {
                    changed = true;
                }
                if (changed)
                {
                    // When the table had no alias, its old name becomes the alias, so the new node
                    // still carries the name it had before any cut or qualifier change.
                    table = new SqlTable(newCatalog, newSchema, newName, table.HasAlias() ? table.GetAlias() : name, table.GetJoin(), table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction());
                }
            }
            result = base.Visit(table);
            return result;
        }
        /// <summary>
        /// The select-list subquery of a subquery column is run through this same rewriter.
        /// </summary>
        protected override SqlColumn Visit(SqlColumn column)
        {
            SqlQueryStatement query;
            SqlColumn result;
            if (column is SqlSubQueryColumn)
            {
                // Modify works on the result of Clone() through a new parser. The column is
                // rebuilt around that query, keeping its alias, only when Modify reports a change.
                query = (SqlQueryStatement)((SqlSubQueryExpression)column.GetExpr()).GetQuery().Clone();
                if (Modify(new SqlParser(query)))
                {
                    column = new SqlSubQueryColumn(column.GetAlias(), new SqlSubQueryExpression(query));
                }
            }
            result = base.Visit(column);
            return result;
        }
    }
    /// <summary>
    /// Applies rename and alias rules to columns according to the clause they appear in.
    /// </summary>
    internal sealed class ColumnRewriter : SqlModifier
    {
        /// <summary>
        /// Rules are checked and applied in the order they were added.
        /// </summary>
        private ExpressionList<ColumnRule> rules;
        public ColumnRewriter()
        {
            rules = new ExpressionList<ColumnRule>();
        }
        public void AddRenameRule(String catalog, String schema, String table, String column, String newName)
        {
            RenameColumnRule rule = new RenameColumnRule(catalog, schema, table, column, newName);
            rules.Add(rule);
        }
        public void AddAliasRule(String catalog, String schema, String table, String column)
        {
            AliasColumnRule rule = new AliasColumnRule(catalog, schema, table, column);
            rules.Add(rule);
        }
        protected override SqlColumn Visit(SqlColumn column)
        {
            int scope = GetClauseScope(column);
            ColumnRule[] matching = FindMatchingRules(scope, column);
            // Each matching rule rewrites the output of the one before it, but all matches are
            // decided on the column as it was first seen. Rename then alias gives "newName AS
            // newName". Alias then rename gives "newName AS oldName", because the rename keeps an
            // existing alias.
            for (int index = 0; index < matching.Length; index++)
            {
                column = matching[index].RewriteColumn(column);
            }
            SqlColumn result = base.Visit(column);
            return result;
        }
        private ColumnRule[] FindMatchingRules(int scope, SqlColumn column)
        {
            ExpressionList<ColumnRule> matching = new ExpressionList<ColumnRule>();
            int count = rules.GetCount();
            // The column's table qualifier is resolved through the statement. An unqualified
            // column passes a null name.
            SqlTable table = _statement.GetResolvedTable(column.GetTable() == null ? null : column.GetTable().GetName());
            int index;
            for (index = 0; index < count; index++)
            {
                ColumnRule rule = rules.GetAt(index);
                // When no table resolves, each rule gets null catalog, schema and table, and only
                // the column name comes from the column.
                if (table == null && rule.Matches(scope, null, null, null, column.GetColumnName()) || table != null && rule.Matches(scope, table.GetCatalog(), table.GetSchema(), table.GetName(), column.GetColumnName()))
                {
                    matching.Add(rule);
                }
            }
            ColumnRule[] result = matching.ToTypedArray(typeof(ColumnRule));
            return result;
        }
        /// <summary>
        /// Returns 1 for a select-list column, 3 for criteria, 4 for GROUP BY, 5 for HAVING, 6 for
        /// ORDER BY and 0 otherwise. Select-list membership is tested first, before the current
        /// clause.
        /// </summary>
        private int GetClauseScope(SqlColumn column)
        {
            int scope = 0;
            int result;
            if (_statement.GetColumns().IndexOf(column) > -1)
            {
                scope = 1;
            }
            else
                if (_clause == CLAUSE_TYPE.CRITERIA)
                {
                    scope = 3;
                }
                else
                    if (_clause == CLAUSE_TYPE.ORDERBY)
                    {
                        scope = 6;
                    }
                    else
                        if (_clause == CLAUSE_TYPE.HAVING)
                        {
                            scope = 5;
                        }
                        else
                            if (_clause == CLAUSE_TYPE.GROUPBY)
                            {
                                scope = 4;
                            }
            result = scope;
            return result;
        }
        /// <summary>
        /// Gives a select-list column an alias equal to its own name, such as "a" becoming "a AS
        /// a".
        /// </summary>
        internal sealed class AliasColumnRule : ColumnRule
        {
            private String catalog;
            private String schema;
            private String table;
            private String column;
            public AliasColumnRule(String catalog, String schema, String table, String column)
            {
                this.catalog = catalog;
                this.schema = schema;
                this.table = table;
                this.column = column;
            }
            protected internal override SqlColumn RewriteColumn(SqlColumn column)
            {
                SqlColumn result;
                // Columns of other kinds, wildcards and columns that already have an alias pass
                // through unchanged.
                if (column is SqlGeneralColumn && !(column is SqlWildcardColumn) && !column.HasAlias())
                {
                    column = new SqlGeneralColumn(column.GetTable(), column.GetColumnName(), column.GetColumnName(), column.GetValueExpr());
                }
                result = column;
                return result;
            }
            /// <summary>
            /// Matches only in scope 1. A null catalog, schema, table or column field acts as a
            /// wildcard for that part.
            /// </summary>
            protected internal override bool Matches(int scope, String catalogName, String schemaName, String tableName, String columnName)
            {
                bool matched;
                if (scope == 1)
                {
                    if (catalog == null || Utilities.EqualsIgnoreCase(catalogName, catalog))
                    {
                        if (schema == null || Utilities.EqualsIgnoreCase(schemaName, schema))
                        {
                            if (table == null || Utilities.EqualsIgnoreCase(tableName, table))
                            {
                                matched = column == null || Utilities.EqualsIgnoreCase(columnName, column);
                            }
                            else
                            {
                                matched = false;
                            }
                        }
                        else
                        {
                            matched = false;
                        }
                    }
                    else
                    {
                        matched = false;
                    }
                }
                else
                {
                    matched = false;
                }
                bool result = matched;
                return result;
            }
        }
        /// <summary>
        /// Renames matching columns in any scope.
        /// </summary>
        internal sealed class RenameColumnRule : ColumnRule
        {
            private String catalog;
            private String schema;
            private String table;
            private String column;
            private String newName;
            public RenameColumnRule(String catalog, String schema, String table, String column, String newName)
            {
                this.catalog = catalog;
                this.schema = schema;
                this.table = table;
                this.column = column;
                this.newName = newName;
            }
            protected internal override bool Matches(int scope, String catalogName, String schemaName, String tableName, String columnName)
            {
                bool matched;
                // Null catalog, schema or table fields match any value. The column field is always
                // compared with the column name, so it works as the key of the rule.
                if (catalog != null && !Utilities.EqualsIgnoreCase(catalogName, catalog) || schema != null && !Utilities.EqualsIgnoreCase(schemaName, schema) || table != null && !Utilities.EqualsIgnoreCase(tableName, table) || !Utilities.EqualsIgnoreCase(columnName, column))
                {
                    matched = false;
                }
                else
                {
                    matched = true;
                }
                return matched;
            }
            /// <summary>
            /// An existing alias is kept, so result names stay the same for callers. Without an
            /// alias the renamed column has none, and its result name changes.
            /// </summary>
            protected internal override SqlColumn RewriteColumn(SqlColumn column)
            {
                SqlColumn result;
                if (column is SqlGeneralColumn && !(column is SqlWildcardColumn))
                {
                    if (column.HasAlias())
                    {
                        column = new SqlGeneralColumn(column.GetTable(), newName, column.GetAlias(), column.GetValueExpr());
                    }
                    else
                    {
                        column = new SqlGeneralColumn(column.GetTable(), newName, column.GetValueExpr());
                    }
                }
                result = column;
                return result;
            }
        }
    }
    /// <summary>
    /// Contract for column rules. ColumnRewriter calls Matches with a clause scope and the resolved
    /// names, then calls RewriteColumn on each rule that matched.
    /// </summary>
    internal abstract class ColumnRule
    {
        protected internal abstract SqlColumn RewriteColumn(SqlColumn column);
        protected internal abstract bool Matches(int scope, String catalogName, String schemaName, String tableName, String columnName);
    }
}
