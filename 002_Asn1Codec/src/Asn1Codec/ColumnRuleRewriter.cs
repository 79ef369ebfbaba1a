/*
 * Rewrites column references in a parsed SQL statement using rules registered beforehand. Rename
 * rules replace a column's name, and pattern rules give an unaliased column an alias equal to its
 * own name. For each visited column, Visit works out a clause kind and collects the rules whose
 * catalog, schema, table and column filters accept the column and its resolved table. It then
 * passes the column through those rules in the order they were added. Every rule follows the
 * ColumnRule contract of a match test plus a rewrite.
 */
using EvdeFen.Sql;
using System;

namespace Asn1Codec {
    /// <summary>
    /// MatchesColumn decides whether a rule applies, and RewriteColumn returns either the column it
    /// was given or a replacement built from it.
    /// </summary>
    internal abstract class ColumnRule {

        /// <summary>
        /// Kind codes passed to MatchesColumn; GetClauseKind produces the numeric values 0, 1, 3,
        /// 4, 5 and 6, and PatternRule accepts only KindTable.
        /// </summary>
        protected internal const int KindUnknown = 0;

        protected internal const int KindTable = 1;

        protected internal const int KindSchema = 2;

        protected internal const int KindColumn = 3;

        protected internal const int KindAlias = 4;

        protected internal const int KindCatalog = 5;

        protected internal const int KindWildcard = 6;

        /// <summary>
        /// Column-name filter read by PatternRule.MatchesColumn and set in its constructor; null
        /// accepts every column name.
        /// </summary>
        internal string aliasFilter;

        protected internal abstract SqlColumn RewriteColumn(SqlColumn column);

        protected internal abstract bool MatchesColumn(int kind, string catalog, string schema, string table, string column);
    }

    internal sealed class ColumnRuleRewriter : SqlModifier {
        private OnePassSignaturePacket.KeyHolder rules;

        public ColumnRuleRewriter() {
            // Rules start empty and keep the order they were added in, which is the order Visit
            // applies them in.
            rules.Items = new TypedList<ColumnRule>();
        }

        public void AddRenameRule(string catalog, string schema, string table, string columnName, string newName) {
            rules.Items.Add(new RenameRule(catalog, schema, table, columnName, newName));
        }

        public void AddPatternRule(string catalog, string schema, string table, string aliasFilter) {
            rules.Items.Add(new PatternRule(catalog, schema, table, aliasFilter));
        }

        /// <summary>
        /// Rules are chosen once, against the column as it was on entry, and then chained, each
        /// receiving the previous rule's output. If a rename rule and then a pattern rule both
        /// match, the result is the renamed column aliased with its new name.
        /// </summary>
        protected override SqlColumn Visit(SqlColumn column) {
            int kind = GetClauseKind(column);
            Array array = GetMatchingRules(kind, column);
            foreach (ColumnRule rule in (ColumnRule[])array) {
                column = rule.RewriteColumn(column);
            }
            return base.Visit(column);
        }

        /// <summary>
        /// If the column's qualifier resolves to a SqlTable, each rule is tested with that table's
        /// catalog, schema and name; otherwise it is tested with null for all three.
        /// </summary>
        private ColumnRule[] GetMatchingRules(int kind, SqlColumn column) {
            TypedList<ColumnRule> matches = new TypedList<ColumnRule>();
            int count = rules.Items.GetCount();
            ISqlElement resolvedTable = _statement.GetResolvedTable(column.GetTable() == null ? null : column.GetTable().GetName());
            for (int i = 0; i < count; i++) {
                ColumnRule rule = rules.Items.Get(i);
                // When resolvedTable is a SqlTable, the first operand is true, so skip reduces to
                // the negated full match. When it is not, the second operand is true, so skip
                // reduces to the negated match with null catalog, schema and table.
                bool skip = (resolvedTable is SqlTable || !rule.MatchesColumn(kind, null, null, null, column.GetColumnName()))
                    && (resolvedTable as SqlTable == null || !rule.MatchesColumn(kind, ((SqlTable)resolvedTable).GetCatalog(), (resolvedTable as SqlTable).GetSchema(), (resolvedTable as SqlTable).GetName(), column.GetColumnName()));
                if (!skip) {
                    matches.Add(rule);
                }
            }
            return matches.ToArrayOf(typeof(ColumnRule));
        }

        /// <summary>
        /// A column in the statement's select list yields 1 whatever the current clause; otherwise
        /// criteria yields 3, GROUP BY 4, HAVING 5, ORDER BY 6 and any other clause 0.
        /// </summary>
        private int GetClauseKind(SqlColumn column) {
            byte b = 0;
            int result;
            if (_statement.GetColumns().IndexOf(column) > -1) {
                b = 1;
            } else if (_clause == SqlModifier.CLAUSE_TYPE.CRITERIA) {
                b = 3;
            } else if (_clause == SqlModifier.CLAUSE_TYPE.ORDERBY) {
                b = 6;
            } else if (_clause == SqlModifier.CLAUSE_TYPE.HAVING) {
                b = 5;
            } else if (_clause == SqlModifier.CLAUSE_TYPE.GROUPBY) {
                b = 4;
            }
            result = b;
            return result;
        }

        internal sealed class PatternRule : ColumnRule {

            private string catalog;

            private string schema;

            private string table;

            /// <summary>
            /// A null catalog, schema or table acts as a wildcard in MatchesColumn.
            /// </summary>
            public PatternRule(string catalog, string schema, string table, string aliasFilter) {
                this.catalog = catalog;
                this.schema = schema;
                this.table = table;
                this.aliasFilter = aliasFilter;
            }

            /// <summary>
            /// Only a plain, non-wildcard column without an alias is rebuilt, passing its own
            /// column name as the alias, so price becomes price AS price; aliased columns pass
            /// through unchanged.
            /// </summary>
            protected internal override SqlColumn RewriteColumn(SqlColumn column) {
                if (column is SqlGeneralColumn && !(column is SqlWildcardColumn) && !column.HasAlias()) {
                    column = new SqlGeneralColumn(column.GetTable(), column.GetColumnName(), column.GetColumnName(), column.GetValueExpr());
                }
                return column;
            }

            /// <summary>
            /// Any kind other than KindTable leaves mismatch true, so the rule never matches there.
            /// Within that kind, each non-null filter is checked with StringUtil.ru against the
            /// given value, and the column name is tested only when aliasFilter is set.
            /// </summary>
            protected internal override bool MatchesColumn(int kind, string catalog, string schema, string table, string column) {
                bool mismatch = true;
                if (kind == KindTable) {
                    if (this.catalog == null || StringUtil.ru(catalog, this.catalog)) {
                        if (this.schema == null || StringUtil.ru(schema, this.schema)) {
                            if (this.table == null || StringUtil.ru(table, this.table)) {
                                mismatch = aliasFilter != null && !StringUtil.ru(column, aliasFilter);
                            }
                        }
                    }
                }
                return !mismatch;
            }
        }

        internal sealed class RenameRule : ColumnRule {

            internal sealed class PendingEntry {

                internal SqlTable sourceTable;

                internal string aliasName;

                internal string columnName;
            }

            private string catalog;

            private string schema;

            private string table;

            /// <summary>
            /// Type holds the column name to match and Value holds the replacement name, as the
            /// constructor sets them.
            /// </summary>
            private RdnSequence.NameValuePair column;

            public RenameRule(string catalog, string schema, string table, string columnName, string newName) {
                this.catalog = catalog;
                this.schema = schema;
                this.table = table;
                this.column.Type = columnName;
                this.column.Value = newName;
            }

            /// <summary>
            /// Unlike PatternRule, this ignores kind: null catalog, schema or table filters are
            /// skipped, and the column name is checked with StringUtil.ru against the stored name.
            /// </summary>
            protected internal override bool MatchesColumn(int kind, string catalog, string schema, string table, string column) {
                bool flag = true;
                if (this.catalog == null || StringUtil.ru(catalog, this.catalog)) {
                    if (this.schema == null || StringUtil.ru(schema, this.schema)) {
                        if (this.table == null || StringUtil.ru(table, this.table)) {
                            flag = (!StringUtil.ru(column, this.column.Type));
                        }
                    }
                }
                if (flag) {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Wildcard and non-general columns are returned as they are; otherwise the name is
            /// replaced while the table, value expression and any existing alias are kept.
            /// </summary>
            protected internal override SqlColumn RewriteColumn(SqlColumn c) {
                if (c is SqlGeneralColumn && !(c is SqlWildcardColumn)) {
                    if (c.HasAlias()) {
                        c = new SqlGeneralColumn(c.GetTable(), column.Value, c.GetAlias(), c.GetValueExpr());
                    } else {
                        c = new SqlGeneralColumn(c.GetTable(), column.Value, c.GetValueExpr());
                    }
                }
                return c;
            }
        }
    }
}
