/*
 * Static helpers that inspect a parsed query. They gather the tables of its FROM clause, including
 * joined and nested ones, and classify its select list as aggregate-only or not. They also check
 * join chains for ON clauses that only compare columns and that link the tables on each side.
 * CollectTables and the join checks recurse along each table's join chain. Each check steps into
 * nested join groups or skips them in its own way. IsColumnComparisonOnly is the shared test
 * behind most join checks.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions
{
    sealed class SqlQueryAnalyzer
    {
        /// <summary>
        /// Returns the first select column whose alias equals the given column's name under
        /// EqualsIgnoreCase2. Returns null if none does or the list is empty. A wildcard returns on
        /// the first pass, so * against (a, b) yields a.
        /// </summary>
        protected internal static SqlColumn FindMatchingColumn(SqlColumn column, SqlCollection<SqlColumn> select)
        {
            SqlColumn selected = null;
            foreach (SqlColumn col in select) {
                if (column is SqlWildcardColumn) return col;

                if (Utilities.EqualsIgnoreCase2(column.GetColumnName(), col.GetAlias())) {
                    selected = col;
                    break;
                }
            }
            return selected;
        }

        /// <summary>
        /// Appends the tables reachable from one FROM entry, in join order. Nested query tables are
        /// added as they are. Plain tables are added as new SqlTable objects built from just the
        /// name and, if present, the alias. A null table ends the recursion.
        /// </summary>
        protected internal static void CollectTables(SqlCollection<SqlTable> tables, SqlTable table)
        {
            if (table == null)
                return;

            // NestedQueryTable
            if (table.IsNestedQueryTable())
            {
                tables.Add(table);
            } else if (table.IsNestedJoinTable())
            {
                // A nested join group is added itself only when it has an alias; its inner tables
                // are collected either way, before the outer join continues.
                if (table.HasAlias())
                {
                    tables.Add(table);
                }

                CollectTables(tables, table.GetNestedJoin());
            } else
            {
                if (table.HasAlias())
                {
                    tables.Add(new SqlTable(table.GetName(), table.GetAlias()));
                }
                else
                {
                    tables.Add(new SqlTable(table.GetName()));
                }
            }

            // After the entry and any nested contents, the entry's own join is followed, so A JOIN
            // B JOIN C yields A, B, C.
            if (table.HasJoin())
            {
                CollectTables(tables, table.GetJoin().GetTable());
            }
        }

        /// <summary>
        /// Walks every top-level FROM entry of a multi-entry SELECT, otherwise the statement's
        /// single table. The result is empty when that table is null.
        /// </summary>
        protected internal static SqlCollection<SqlTable> GetQueryTables(SqlQueryStatement statement)
        {
            SqlCollection<SqlTable> tables = new SqlCollection<SqlTable>();
            if (IsMultiTableSelect(statement))
            {
                foreach (SqlTable table in ((SqlSelectStatement)statement).GetTables())
                {
                    CollectTables(tables, table);
                }
            } else
            {
                CollectTables(tables, statement.GetTable());
            }

            return (tables);
        }

        /// <summary>
        /// True only for a SELECT with more than one top-level FROM entry; joins inside one entry
        /// do not count.
        /// </summary>
        protected internal static bool IsMultiTableSelect(SqlQueryStatement statement)
        {
            bool exists = false;
            if (statement is SqlSelectStatement)
            {
                SqlSelectStatement temp = ((SqlSelectStatement)statement);
                if (temp.GetTables().Size() > 1)
                {
                    exists = true;
                }
            }

            return (exists);
        }

        /// <summary>
        /// True only when there is no GROUP BY and no SUM, COUNT or COUNT_BIG. There must be no
        /// column other than formulas and constants, and no known aggregate with a non-value first
        /// parameter. At least one known aggregate must have a value as first parameter, or a
        /// constant must be selected with no table. E.g. SELECT MAX(1) gives true and SELECT MAX(x)
        /// gives false.
        /// </summary>
        protected internal static bool HasAggregateColumns(SqlQueryStatement statement)
        {
            if (statement.GetGroupBy().Size() > 0) return false;
            bool constantLast = false;
            bool columnLast = false;

            SqlCollection<SqlColumn> columns = statement.GetColumns();
            foreach (SqlColumn column in columns)
            {
                if (column is SqlFormulaColumn)
                {
                    SqlFormulaColumn formula = (SqlFormulaColumn)column;
                    string name = formula.GetColumnName();

                    // Any of these three ends the scan with false at once, whatever the other
                    // columns are.
                    if ((Utilities.EqualsIgnoreCase("SUM", Utilities.ToUpperInvariant(name))) ||
                        (Utilities.EqualsIgnoreCase("COUNT", Utilities.ToUpperInvariant(name))) ||
                        (Utilities.EqualsIgnoreCase("COUNT_BIG", Utilities.ToUpperInvariant(name))))
                    {
                        return false;
                    }
                    else if (SqlUtilities.IsKnownAggragation(name))
                    {
                        SqlCollection<SqlExpression> parameters = formula.GetParameters();
                        // Only the first parameter is inspected.
                        if (parameters.Get(0) is SqlValueExpression)
                        {
                            constantLast = true;
                        }
                        else
                        {
                            columnLast = true;
                        }
                    }
                } else if (column is SqlConstantColumn)
                {
                    // A constant counts only when the statement's table is null or named
                    // NO_TABLE_QUERY_TABLE.
                    if (statement.GetTable() == null
                        || Utilities.EqualsIgnoreCase("NO_TABLE_QUERY_TABLE", statement.GetTableName()))
                    {
                        constantLast = true;
                    }
                } else
                {
                    columnLast = true;
                }
            }

            // A column marker anywhere outweighs every constant marker.
            return ((columnLast) ? false : constantLast);
        }

        /// <summary>
        /// Follows the join chain and returns true at the first nested join group met; plain tables
        /// at the end of the chain give false.
        /// </summary>
        protected internal static bool ContainsNestedJoin(SqlTable current)
        {
            bool isJoin = false;
            if (current.IsNestedJoinTable())
            {
                isJoin = true;
            } else if (current.HasJoin())
            {
                SqlJoin nextJoin = current.GetJoin();
                isJoin = ContainsNestedJoin(nextJoin.GetTable());
            }

            return isJoin;
        }

        /// <summary>
        /// True when each join reached has an ON clause that is one column comparison linking its
        /// two sides, or no ON clause. A nested group is checked inside before its own join. After
        /// a passing join, the walk continues from the right-hand table found below.
        /// </summary>
        protected internal static bool IsJoinRedundant(SqlTable current)
        {
            bool isRequired = false;
            if (current.IsNestedJoinTable())
            {
                isRequired = IsJoinRedundant(current.GetNestedJoin());
            } else
            {
                isRequired = true;
            }

            if (isRequired)
            {
                if (current.HasJoin())
                {
                    SqlJoin join = current.GetJoin();
                    SqlTable left = current;

                    // A join after a nested group attaches to the group, so the group's last inner
                    // table is the left side compared.
                    if (current.IsNestedJoinTable())
                    {
                        left = GetLastJoinedTable(current.GetNestedJoin());
                    }

                    SqlTable right = GetInnermostTable(join.GetTable());

                    // An ON clause made of AND or OR never matches, since MatchesTablePair only
                    // accepts a single criteria. A missing ON clause passes.
                    bool onExists = MatchesTablePair(join.GetCondition(), left, right) || null == join.GetCondition();
                    if (onExists)
                    {
                        isRequired = true;
                    } else
                    {
                        isRequired = false;
                    }

                    if (isRequired)
                    {
                        isRequired = IsJoinRedundant(right);
                    }
                } else
                {
                    isRequired = true;
                }
            }

            return isRequired;
        }

        /// <summary>
        /// True when a single criteria compares two general columns tied to left and right, in
        /// either order. They are tied if the columns' table names equal the tables' GetValidName
        /// values, or the columns' table aliases equal the tables' aliases.
        /// </summary>
        protected internal static bool MatchesTablePair(SqlConditionNode condition, SqlTable left, SqlTable right)
        {

            bool exists = false;
            if (condition is SqlCriteria)
            {
                if (IsColumnComparisonOnly(condition))
                {
                    SqlGeneralColumn leftColumn = (SqlGeneralColumn)(((SqlCriteria)condition).GetLeft());
                    SqlGeneralColumn rightColumn = (SqlGeneralColumn)(((SqlCriteria)condition).GetRight());
                    bool bQueryNameCheck1 = Utilities.EqualsIgnoreCase(left.GetValidName(), leftColumn.GetTableName()) && Utilities.EqualsIgnoreCase(right.GetValidName(), rightColumn.GetTableName());
                    bool bQueryNameCheck2 = Utilities.EqualsIgnoreCase(left.GetValidName(), rightColumn.GetTableName()) && Utilities.EqualsIgnoreCase(right.GetValidName(), leftColumn.GetTableName());
                    bool bAliasNameCheck1 = Utilities.EqualsIgnoreCase(left.GetAlias(), leftColumn.GetTable().GetAlias()) && Utilities.EqualsIgnoreCase(right.GetAlias(), rightColumn.GetTable().GetAlias());
                    bool bAliasNameCheck2 = Utilities.EqualsIgnoreCase(left.GetAlias(), rightColumn.GetTable().GetAlias()) && Utilities.EqualsIgnoreCase(right.GetAlias(), leftColumn.GetTable().GetAlias());
                    if (bQueryNameCheck1 || bQueryNameCheck2 || bAliasNameCheck1 || bAliasNameCheck2)
                    {
                        exists = true;
                    }
                }
            }

            return (exists);
        }

        /// <summary>
        /// Follows the chain through each joined table's own join, requiring every ON clause to
        /// pass IsColumnComparisonOnly. A null join, the chain's end, passes. Joins inside nested
        /// groups are not visited.
        /// </summary>
        protected internal static bool IsJoinConditionSimple(SqlJoin join)
        {
            bool pass = true;

            if (join != null)
            {
                pass = IsColumnComparisonOnly(join.GetCondition());
                if (pass)
                {
                    pass = IsJoinConditionSimple(join.GetTable().GetJoin());
                }
            }

            return pass;
        }

        /// <summary>
        /// A criteria passes only if both sides are general columns. An AND passes when both halves
        /// do, checked recursively. An OR passes at once without looking at its halves. Any other
        /// node, null included, passes.
        /// </summary>
        protected internal static bool IsColumnComparisonOnly(SqlConditionNode condition)
        {
            bool pass = true;

            if (condition is SqlCriteria)
            {
                SqlCriteria criteria = (SqlCriteria)condition;
                SqlExpression left = criteria.GetLeft();
                SqlExpression right = criteria.GetRight();

                if (!(left is SqlGeneralColumn) || !(right is SqlGeneralColumn))
                {
                    pass = false;
                }
            }
            else if (condition is SqlCondition)
            {
                SqlCondition then = (SqlCondition)condition;
                if (SqlLogicalOperator.Or == then.GetLogicOp())
                {
                    pass = true;
                }
                else
                {
                    // Both halves of an AND must be condition nodes, or the cast throws.
                    pass = IsColumnComparisonOnly((SqlConditionNode)(then.GetLeft()));
                    if (pass)
                    {
                        pass = IsColumnComparisonOnly((SqlConditionNode)(then.GetRight()));
                    }
                }
            }

            return pass;
        }

        /// <summary>
        /// Checks each consecutive pair (first-second, second-third, ...) and stops at the first
        /// pair not joined. Lists of zero or one table pass. For [A, B, C] the condition must link
        /// A-B and B-C.
        /// </summary>
        protected internal static bool AllAdjacentTablesJoined(SqlConditionNode condition, SqlCollection<SqlTable> tables)
        {
            int indexOn = 0;
            bool exists = true;
            for (; indexOn + 1 < tables.Size() && exists; indexOn++)
            {
                SqlTable left = tables.Get(indexOn);
                SqlTable right = tables.Get(indexOn + 1);
                exists = ConditionJoinsTables(condition, left, right);
                if (!exists) break;
            }

            return exists;
        }

        /// <summary>
        /// Searches an AND tree for one criteria linking left and right. Halves failing
        /// IsColumnComparisonOnly are skipped. An OR node, at the top or as a half, yields false.
        /// </summary>
        protected internal static bool ConditionJoinsTables(SqlConditionNode condition, SqlTable left, SqlTable right)
        {
            bool exists = false;
            if (condition is SqlCondition)
            {
                SqlCondition temp = (SqlCondition)condition;
                if (temp.GetLogicOp() == SqlLogicalOperator.And)
                {
                    SqlExpression leftExpr = temp.GetLeft();
                    SqlExpression rightExpr = temp.GetRight();
                    if (leftExpr is SqlConditionNode && IsColumnComparisonOnly((SqlConditionNode)leftExpr))
                    {
                        exists = ConditionJoinsTables((SqlConditionNode)leftExpr, left, right);
                    }

                    if (!exists && rightExpr is SqlConditionNode && IsColumnComparisonOnly((SqlConditionNode)rightExpr))
                    {
                        exists = ConditionJoinsTables((SqlConditionNode)rightExpr, left, right);
                    }
                }
            }
            else if (condition is SqlCriteria && IsColumnComparisonOnly(condition))
            {
                // If both sides pass IsSimpleTable, the columns' table names must match their
                // aliases. If one side is simple and the other a nested query table, or both are
                // nested query tables, any column comparison counts. Every other pairing gives
                // false.
                if (SqlUtilities.IsSimpleTable(left) && SqlUtilities.IsSimpleTable(right))
                {
                    exists = MatchesAliasPair((SqlCriteria)condition, left.GetAlias(), right.GetAlias());
                }
                else if (SqlUtilities.IsSimpleTable(left))
                {
                    if (right.IsNestedQueryTable())
                    {
                        exists = true;
                    }
                }
                else if (SqlUtilities.IsSimpleTable(right))
                {
                    if (left.IsNestedQueryTable())
                    {
                        exists = true;
                    }
                }
                else if (left.IsNestedQueryTable() && right.IsNestedQueryTable())
                {
                    exists = true;
                }
            }

            return exists;
        }

        /// <summary>
        /// Matches the two column table names to the given names under EqualsIgnoreCase2 in either
        /// order, so a.x = b.y and b.y = a.x both link a and b.
        /// </summary>
        protected internal static bool MatchesAliasPair(SqlCriteria criteria, string leftName, string rightName)
        {
            bool exists = false;
            SqlColumn left = ((SqlColumn)(criteria.GetLeft()));
            SqlColumn right = ((SqlColumn)(criteria.GetRight()));
            if (Utilities.EqualsIgnoreCase2(leftName, left.GetTableName()) && Utilities.EqualsIgnoreCase2(rightName, right.GetTableName()))
            {
                exists = true;
            }
            else if (Utilities.EqualsIgnoreCase2(leftName, right.GetTableName()) && Utilities.EqualsIgnoreCase2(rightName, left.GetTableName()))
            {
                exists = true;
            }
            return exists;
        }

        /// <summary>
        /// Follows the join chain to its end and returns the last table, without entering nested
        /// groups on the way.
        /// </summary>
        private static SqlTable GetLastJoinedTable(SqlTable current)
        {
            SqlTable endNode = current;
            if (current.HasJoin())
            {
                SqlJoin join = current.GetJoin();
                SqlTable temp = join.GetTable();
                endNode = GetLastJoinedTable(temp);
            }
            return endNode;
        }

        /// <summary>
        /// Keeps unwrapping nested join groups through GetNestedJoin until it reaches a table that
        /// is not one, and returns it.
        /// </summary>
        private static SqlTable GetInnermostTable(SqlTable current)
        {
            SqlTable topNode = current;
            if (current.IsNestedJoinTable())
            {
                SqlTable temp = current.GetNestedJoin();
                topNode = GetInnermostTable(temp);
            }
            return topNode;
        }

    }
}
