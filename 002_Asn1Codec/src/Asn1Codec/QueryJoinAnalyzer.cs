/*
 * Static, stateless helpers over parsed SQL queries. GetQueryTables flattens the FROM list and
 * each entry's join chain into one collection through AddTableRecursive. IsAggregateQuery decides
 * whether a query without GROUP BY selects only aggregate-style values. The rest walk join chains
 * and condition trees, with IsColumnEquiJoin as the shared test that the other checks build on to
 * see whether a condition links particular table pairs.
 */
using System.Security.Cryptography;

using EvdeFen.Sql;

namespace Asn1Codec;

internal sealed partial class QueryJoinAnalyzer
{
    /// <summary>
    /// IsAggregateQuery treats a query whose table name passes StringUtil.ru against this marker
    /// like a query with no table.
    /// </summary>
    protected internal const string NoTableMarker = "NO_TABLE_QUERY_TABLE";

    /// <summary>
    /// Returns the first candidate whose alias passes StringUtil.rP against the column's name,
    /// while a wildcard column takes the first candidate outright; no match or an empty collection
    /// gives null.
    /// </summary>
    protected internal static SqlColumn FindMatchingColumn(SqlColumn column, SqlCollection<SqlColumn> columns)
    {
        SqlColumn match = null;

        foreach (SqlColumn candidate in columns)
        {
            if (column is SqlWildcardColumn)
            {
                match = candidate;
                break;
            }
            if (StringUtil.rP(column.GetColumnName(), candidate.GetAlias()))
            {
                match = candidate;
                break;
            }
        }

        return match;
    }

    /// <summary>
    /// Appends a table and the tables along its join chain, left to right, and null adds nothing.
    /// Nested query tables go in as they are, nested join tables only when aliased and are then
    /// expanded, and plain tables go in as a new SqlTable built from name and alias alone.
    /// </summary>
    protected internal static void AddTableRecursive(SqlCollection<SqlTable> tables, SqlTable table)
    {
        if (table == null)
        {
            return;
        }
        if (table.IsNestedQueryTable())
        {
            tables.Add(table);
        }
        else if (table.IsNestedJoinTable())
        {
            if (table.HasAlias())
            {
                tables.Add(table);
            }
            QueryJoinAnalyzer.AddTableRecursive(tables, table.GetNestedJoin());
        }
        else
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
        // For A joined to a nested join x holding B joined to C, with x joined to D, the list
        // grows A, x, B, C, D.
        if (table.HasJoin())
        {
            QueryJoinAnalyzer.AddTableRecursive(tables, table.GetJoin().GetTable());
        }
    }

    /// <summary>
    /// A select with several FROM entries expands each of them; otherwise only the single table is
    /// expanded, and a null table leaves the result empty.
    /// </summary>
    protected internal static SqlCollection<SqlTable> GetQueryTables(SqlQueryStatement query)
    {
        SqlCollection<SqlTable> tables = new SqlCollection<SqlTable>();

        if (QueryJoinAnalyzer.HasMultipleTables(query))
        {
            // The cast holds because HasMultipleTables returns true only for a SqlSelectStatement.
            SqlCollection<SqlTable> queryTables = ((SqlSelectStatement)query).GetTables();
            foreach (SqlTable table in queryTables)
            {
                QueryJoinAnalyzer.AddTableRecursive(tables, table);
            }
        }
        else
        {
            QueryJoinAnalyzer.AddTableRecursive(tables, query.GetTable());
        }
        return tables;
    }

    protected internal static bool HasMultipleTables(SqlQueryStatement query)
    {
        bool result = false;
        if (query is SqlSelectStatement)
        {
            SqlSelectStatement select = (SqlSelectStatement)query;
            if (select.GetTables().Size() > 1)
            {
                result = true;
            }
        }
        return result;
    }

    /// <summary>
    /// True only when there is no GROUP BY, no column sets hasOther and at least one column sets
    /// hasAggregate, so an empty column list gives false.
    /// </summary>
    protected internal static bool IsAggregateQuery(SqlQueryStatement query)
    {
        if (query.GetGroupBy().Size() > 0)
        {
            return false;
        }

        bool hasAggregate = false;
        bool hasOther = false;
        SqlCollection<SqlColumn> columns = query.GetColumns();
        foreach (SqlColumn column in columns)
        {
            if (column is SqlFormulaColumn)
            {
                SqlFormulaColumn formula = (SqlFormulaColumn)column;
                string name = formula.GetColumnName();
                // A name that, after StringUtil.RJ, passes StringUtil.ru against SUM, COUNT or
                // COUNT_BIG ends the check with false at once.
                if (StringUtil.ru("SUM", StringUtil.RJ(name)) || StringUtil.ru("COUNT", StringUtil.RJ(name)) || StringUtil.ru("COUNT_BIG", StringUtil.RJ(name)))
                {
                    return false;
                }
                // Only the first parameter decides; a formula that is not a known aggregation sets
                // neither flag.
                if (SqlUtilities.IsKnownAggragation(name))
                {
                    SqlCollection<SqlExpression> parameters = formula.GetParameters();
                    if (parameters.Get(0) is SqlValueExpression)
                    {
                        hasAggregate = true;
                    }
                    else
                    {
                        hasOther = true;
                    }
                }
            }
            else if (column is SqlConstantColumn)
            {
                // A constant column counts only when the query has no table or its table name
                // passes StringUtil.ru against NoTableMarker; otherwise it sets neither flag.
                if (!(query.GetTable() != null && !StringUtil.ru(NoTableMarker, query.GetTableName())))
                {
                    hasAggregate = true;
                }
            }
            else
            {
                hasOther = true;
            }
        }
        // Example: one qualifying aggregation and one constant column in a tableless query give
        // true; adding any plain column makes it false.
        return !hasOther && hasAggregate;
    }

    /// <summary>
    /// True when this table or a later table on its GetJoin chain is a nested join table; the inner
    /// joins of nested joins are not searched.
    /// </summary>
    protected internal static bool HasNestedJoinChain(SqlTable table)
    {
        bool result = false;
        if (table.IsNestedJoinTable())
        {
            result = true;
        }
        else
        {
            if (table.HasJoin())
            {
                SqlJoin join = table.GetJoin();
                result = QueryJoinAnalyzer.HasNestedJoinChain(join.GetTable());
            }
        }
        return result;
    }

    /// <summary>
    /// True when each link reached either has no condition or has one that ConditionJoinsTablePair
    /// accepts for the two tables it sits between; a table without a join gives true.
    /// </summary>
    protected internal static bool NeedsJoinFlattening(SqlTable table)
    {
        bool result = false;
        if (table.IsNestedJoinTable())
        {
            result = QueryJoinAnalyzer.NeedsJoinFlattening(table.GetNestedJoin());
        }
        else
        {
            result = true;
        }
        if (result)
        {
            if (table.HasJoin())
            {
                SqlJoin join = table.GetJoin();
                SqlTable leftTable = table;
                if (table.IsNestedJoinTable())
                {
                    // Beside this join sits the last table of the nested join's inner chain, not
                    // the wrapper itself.
                    leftTable = QueryJoinAnalyzer.GetLastJoinedTable(table.GetNestedJoin());
                }
                // Recursion continues from this innermost table, not from join.GetTable().
                SqlTable rightTable = QueryJoinAnalyzer.GetInnermostTable(join.GetTable());
                bool joinsPair = QueryJoinAnalyzer.ConditionJoinsTablePair(join.GetCondition(), leftTable, rightTable) || null == join.GetCondition();
                if (joinsPair)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
                if (result)
                {
                    result = QueryJoinAnalyzer.NeedsJoinFlattening(rightTable);
                }
            }
            else
            {
                result = true;
            }
        }
        return result;
    }

    /// <summary>
    /// True only for one SqlCriteria with a column on each side whose table names match the two
    /// valid names, or whose tables' aliases match the two aliases, in either order; the operator
    /// is not inspected, and AND or OR nodes give false.
    /// </summary>
    protected internal static bool ConditionJoinsTablePair(SqlConditionNode condition, SqlTable first, SqlTable second)
    {
        bool result = false;
        if (condition is SqlCriteria && QueryJoinAnalyzer.IsColumnEquiJoin(condition))
        {
            SqlCriteria criteria = (SqlCriteria)condition;
            SqlGeneralColumn left = (SqlGeneralColumn)criteria.GetLeft();
            SqlGeneralColumn right = (SqlGeneralColumn)criteria.GetRight();
            bool namesMatch = StringUtil.ru(first.GetValidName(), left.GetTableName()) && StringUtil.ru(second.GetValidName(), right.GetTableName());
            bool namesMatchSwapped = StringUtil.ru(first.GetValidName(), right.GetTableName()) && StringUtil.ru(second.GetValidName(), left.GetTableName());
            bool aliasesMatch = StringUtil.ru(first.GetAlias(), left.GetTable().GetAlias()) && StringUtil.ru(second.GetAlias(), right.GetTable().GetAlias());
            bool aliasesMatchSwapped = StringUtil.ru(first.GetAlias(), right.GetTable().GetAlias()) && StringUtil.ru(second.GetAlias(), left.GetTable().GetAlias());
            if (namesMatch || namesMatchSwapped || aliasesMatch || aliasesMatchSwapped)
            {
                result = true;
            }
        }
        return result;
    }

    /// <summary>
    /// Returns false at the first join whose condition IsColumnEquiJoin rejects, and reaching a
    /// null join gives true. Joins inside nested join tables are not visited.
    /// </summary>
    protected internal static bool IsJoinChainSimple(SqlJoin join)
    {
        bool result = true;
        if (join != null)
        {
            result = QueryJoinAnalyzer.IsColumnEquiJoin(join.GetCondition());
            if (result)
            {
                result = QueryJoinAnalyzer.IsJoinChainSimple(join.GetTable().GetJoin());
            }
        }
        return result;
    }

    /// <summary>
    /// AND needs both operands to pass and a criteria needs columns on both sides, while OR and any
    /// other node, null included, pass. Example: a.x = b.y AND a.z = 5 gives false, but with OR it
    /// gives true.
    /// </summary>
    protected internal static bool IsColumnEquiJoin(SqlConditionNode condition)
    {
        bool result = true;
        if (condition is SqlCriteria)
        {
            SqlCriteria criteria = (SqlCriteria)condition;
            SqlExpression left = criteria.GetLeft();
            SqlExpression right = criteria.GetRight();
            if (!(left is SqlGeneralColumn && right is SqlGeneralColumn))
            {
                result = false;
            }
        }
        else if (condition is SqlCondition)
        {
            SqlCondition logical = (SqlCondition)condition;
            if (SqlLogicalOperator.Or == logical.GetLogicOp())
            {
                result = true;
            }
            else
            {
                result = QueryJoinAnalyzer.IsColumnEquiJoin((SqlConditionNode)logical.GetLeft());
                if (result)
                {
                    result = QueryJoinAnalyzer.IsColumnEquiJoin((SqlConditionNode)logical.GetRight());
                }
            }
        }
        return result;
    }

    /// <summary>
    /// True only when every adjacent pair passes IsConditionSafeForTables, so A, B, C checks (A, B)
    /// then (B, C) and stops at the first failure; fewer than two tables give true.
    /// </summary>
    protected internal static bool ConditionMatchesAnyPair(SqlConditionNode condition, SqlCollection<SqlTable> tables)
    {
        int index = 0;
        bool result = true;

        while (index + 1 < tables.Size())
        {
            SqlTable first = tables.Get(index);
            // The index advances inside this call, so the next pass starts from second.
            SqlTable second = tables.Get(index = index + 1);
            result = QueryJoinAnalyzer.IsConditionSafeForTables(condition, first, second);
            if (!result)
            {
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// An AND passes when either operand that IsColumnEquiJoin accepts passes for these tables,
    /// with the left tried first; OR and other nodes fail. A criteria passes for two simple tables
    /// whose aliases it references, or when one table is a nested query and the other is simple or
    /// also a nested query.
    /// </summary>
    protected internal static bool IsConditionSafeForTables(SqlConditionNode condition, SqlTable first, SqlTable second)
    {
        bool result = false;
        if (condition is SqlCondition)
        {
            SqlCondition logical = (SqlCondition)condition;
            if (logical.GetLogicOp() == SqlLogicalOperator.And)
            {
                SqlExpression left = logical.GetLeft();
                SqlExpression right = logical.GetRight();
                if (left is SqlConditionNode && QueryJoinAnalyzer.IsColumnEquiJoin((SqlConditionNode)left))
                {
                    result = QueryJoinAnalyzer.IsConditionSafeForTables((SqlConditionNode)left, first, second);
                }
                if (!result && right is SqlConditionNode && QueryJoinAnalyzer.IsColumnEquiJoin((SqlConditionNode)right))
                {
                    result = QueryJoinAnalyzer.IsConditionSafeForTables((SqlConditionNode)right, first, second);
                }
            }
        }
        else if (condition is SqlCriteria && QueryJoinAnalyzer.IsColumnEquiJoin(condition))
        {
            if (SqlUtilities.IsSimpleTable(first) && SqlUtilities.IsSimpleTable(second))
            {
                result = QueryJoinAnalyzer.MatchesTableAliases((SqlCriteria)condition, first.GetAlias(), second.GetAlias());
            }
            else if (SqlUtilities.IsSimpleTable(first))
            {
                if (second.IsNestedQueryTable())
                {
                    result = true;
                }
            }
            else if (SqlUtilities.IsSimpleTable(second))
            {
                if (first.IsNestedQueryTable())
                {
                    result = true;
                }
            }
            else if (first.IsNestedQueryTable() && second.IsNestedQueryTable())
            {
                result = true;
            }
        }
        return result;
    }

    /// <summary>
    /// Either orientation counts: the first alias against the left column's table name and the
    /// second against the right's, or crossed.
    /// </summary>
    protected internal static bool MatchesTableAliases(SqlCriteria criteria, string firstAlias, string secondAlias)
    {
        bool result = false;

        SqlColumn left = (SqlColumn)criteria.GetLeft();
        SqlColumn right = (SqlColumn)criteria.GetRight();
        if (StringUtil.rP(firstAlias, left.GetTableName()) && StringUtil.rP(secondAlias, right.GetTableName()))
        {
            result = true;
        }
        else if (StringUtil.rP(firstAlias, right.GetTableName()) && StringUtil.rP(secondAlias, left.GetTableName()))
        {
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Follows GetJoin to the chain's end without entering nested joins; a table with no join
    /// returns itself.
    /// </summary>
    private static SqlTable GetLastJoinedTable(SqlTable table)
    {
        SqlTable result = table;
        if (table.HasJoin())
        {
            SqlJoin join = table.GetJoin();
            result = QueryJoinAnalyzer.GetLastJoinedTable(join.GetTable());
        }
        return result;
    }

    /// <summary>
    /// Stops at the first table that is not a nested join, which may still carry joins of its own.
    /// </summary>
    private static SqlTable GetInnermostTable(SqlTable table)
    {
        SqlTable result = table;
        if (table.IsNestedJoinTable())
        {
            SqlTable nested = table.GetNestedJoin();
            result = QueryJoinAnalyzer.GetInnermostTable(nested);
        }
        return result;
    }

}
