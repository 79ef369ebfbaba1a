/*
 * Rewrites a parsed SQL statement tree before execution, replacing parts that can be computed
 * without table rows by literal values. In the criteria or column clause, a formula call whose
 * parameters are all evaluatable, and which the function resolver does not mark as server-side, is
 * built and evaluated once against an empty result set. On success it is swapped for a value
 * expression. In the column clause, an EXISTS condition over a query is run as its own query and
 * replaced by a boolean literal. Anything else, or any formula that fails to build or evaluate,
 * falls through to the base SqlModifier traversal unchanged.
 */
using System;

using EvdeFen.Sql;

namespace Asn1Codec
{
    public class PreEvalSqlModifier : SqlModifier
    {
        /// <summary>
        /// Connection used to resolve server-side functions, create formulas and execute EXISTS
        /// subqueries.
        /// </summary>
        private readonly ApiServerConnectionBase _sp;
        public PreEvalSqlModifier(ApiServerConnectionBase sp)
        {
            _sp = sp;
        }

        protected override SqlExpression Visit(SqlExpression node)
        {
            // The _clause and _statement fields are base-class state that identify the part of the
            // statement being visited.
            if (node is SqlFormulaColumn && (_clause == CLAUSE_TYPE.CRITERIA || _clause == CLAUSE_TYPE.COLUMNS))
            {
                SqlFormulaColumn formulaColumn = (SqlFormulaColumn)node;
                // With no current statement the resolver is asked with a null table name; a
                // non-string table name also becomes null through the cast below.
                object tblName = null;
                if (_statement != null)
                {
                    tblName = _statement.GetTableName();
                }
                bool isServerSideFunction = _sp.GetFunctionResolver().IsServerSideFunction(tblName as string, formulaColumn.GetColumnName());
                if (isEvaluableParams(formulaColumn.GetParameters()) && !isServerSideFunction)
                {
                    SqlFormula func = null;
                    Exception ex = null;
                    // A creation failure is caught and leaves func null, so the original node is
                    // kept; the recorded exception is not rethrown.
                    try
                    {
                        func = SqlFormula.Create(_sp, _statement, formulaColumn, null, null, null);
                    }
                    catch (Exception e)
                    {
                        ex = e;
                    }
                    object value = null;
                    bool success = true;
                    if (func != null)
                    {
                        try
                        {
                            // The empty result set has no rows and throws on GetValue, so a
                            // formula that reads column data fails here and the node stays as
                            // written.
                            value = func.Evaluate(new EmptyResultSet());
                        }
                        catch (Exception e)
                        {
                            ex = e;
                            success = false;
                        }
                        if (success)
                        {
                            IFunction function = func.GetFunction();
                            int funcType = function.GetReturnDataType();
                            ISqlCloneable value_node;
                            // Date and time results use the configured source datetime format,
                            // falling back to the literal default; every other type uses that
                            // default format directly.
                            if (funcType == (int) SqlValueType.TIMESTAMP || funcType == (int) SqlValueType.TIME || funcType == (int) SqlValueType.DATE)
                            {
                                value_node = new SqlValue(funcType, value, ConfigReader.Instance.GetConfigAsString(DbOptions.SourceDatetimeStringFormat, "yyyy-MM-dd'T'HH:mm:ss.fffzzz"));
                            } else
                            {
                                value_node = new SqlValue(funcType, value, "yyyy-MM-dd'T'HH:mm:ss.fffzzz");
                            }
                            return new SqlValueExpression((SqlValue)value_node);
                        }
                    }
                } 
            } else if (node is SqlConditionExists && _clause == CLAUSE_TYPE.COLUMNS)
            {
                SqlConditionExists conditionExists = (SqlConditionExists)node;
                SqlStatement subQuery = conditionExists.GetSubQuery();
                // Only query subqueries are pre-run; other statement kinds keep the EXISTS node.
                if (subQuery is SqlQueryStatement)
                {
                    SqlBuilder builder = SqlBuilder.CreateBuilder();
                    builder.SetStatement(subQuery as SqlQueryStatement);
                    // The subquery is rendered back to SQL text and executed through the
                    // connection rather than evaluated in the tree.
                    string sql = builder.Build();
                    CacheStatementFactory connect = new CacheStatementFactory();
                    IDataNode pro = connect.CreateStatement(_sp, 1, sql);
                    IResultSet resultSet = (pro as BaseDataStatement).ExecuteQuery2(null);
                    // Only the first row is fetched: one row is enough to make EXISTS true. The
                    // result set is closed before either literal is returned.
                    bool found = resultSet.Next();
                    resultSet.Close();
                    if (found)
                    {
                        return new SqlValueExpression(SqlValueType.BOOLEAN, "true");
                    }
                    else
                    {
                        return new SqlValueExpression(SqlValueType.BOOLEAN, "false");
                    }
                }
            }
            return base.Visit(node);
        }

        protected override SqlColumn Visit(SqlColumn node)
        {
            if (_clause == CLAUSE_TYPE.COLUMNS)
            {
                if (node is SqlGeneralColumn)
                {
                    SqlGeneralColumn generalColumn = (SqlGeneralColumn)node;
                    object val = generalColumn.GetValueExpr();
                    // A general column whose value is a formula is rebuilt with the same table,
                    // name and alias. Its value goes through the expression visitor, so it may
                    // come back as a literal.
                    if (val != null && (val as SqlExpression) is SqlFormulaColumn)
                    {
                        return new SqlGeneralColumn(generalColumn.GetTable(), (node as SqlGeneralColumn).GetColumnName(), (node as SqlGeneralColumn).GetAlias(), Visit(val as SqlExpression));
                    }
                }
            }
            return base.Visit(node);
        }

        /// <summary>
        /// Returns true for an empty or all-null collection. Nested formulas are checked by
        /// recursing into their own parameters, and any other parameter must report IsEvaluatable.
        /// For f(1, g(c)) where c is not evaluatable, the recursion for g returns false, the loop
        /// breaks, and f is left unevaluated.
        /// </summary>
        private static bool isEvaluableParams(SqlCollection<SqlExpression> node)
        {
            bool evaluable = true;
            foreach (ISqlCloneable s in node) {
                if (s is SqlFormulaColumn)
                {
                    evaluable = isEvaluableParams(((SqlFormulaColumn)(s as SqlExpression)).GetParameters());
                    if (evaluable == true)
                    {
                        continue;
                    } else
                    {
                        break;
                    }
                } else if (s != null && !(s as SqlExpression).IsEvaluatable())
                {
                    evaluable = false;
                    break;
                }
            }
            return evaluable;
        }

        /// <summary>
        /// Rowless, columnless result set passed to Evaluate so that only row-independent formulas
        /// produce a value.
        /// </summary>
        private sealed class EmptyResultSet : IResultSet
        {
            public bool Previous()
            {
                return false;
            }
            public bool Next()
            {
                return false;
            }
            public bool Absolute(int row)
            {
                return false;
            }
            public void Close()
            {
                /* Nothing */
            }
            public ColumnInfo[] GetMetadata()
            {
                return new ColumnInfo[0];
            }
            public object GetValue(int ColumnIndex)
            {
                // Reading any value throws, which makes evaluation fail for formulas that depend
                // on row data.
                throw ErrorFactory2.Create("PreEvalResultSet", "Feature is not supported.", new object[0]);
            }
            public object GetValue(int ColumnIndex, int Row)
            {
                throw ErrorFactory2.Create("PreEvalResultSet", "Feature is not supported.", new object[0]);
            }
            public int GetColumnCount()
            {
                return 0;
            }
            public int GetRowsAffected()
            {
                return 0;
            }
            public void AddNextPageWatcher(INextPageWatcher watcher)
            {
                return;
            }
        }
    }
}
