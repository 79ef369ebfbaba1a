/*
 * Walks a parsed SQL condition tree and gathers the SqlGeneralColumn references it reaches into a
 * new list. The private GetColumns overloads split the walk by node kind (column, expression,
 * condition, query and table) and call one another, so formula parameters, subqueries, unions,
 * joins, criteria and escape expressions are all descended. Other node kinds only route the walk
 * and add nothing themselves. Columns are appended in the order they are met, and nothing here
 * checks for duplicates.
 */
using EvdeFen.Sql;

namespace Asn1Codec
{
    internal sealed partial class ColumnCollector
    {
        /// <summary>
        /// Collect columns
        /// </summary>  
        /// <param name="condition">Condition statement</param>
        /// <returns></returns>
        public static TypedList<SqlColumn> CollectColumns(SqlConditionNode condition)
        {
            // The caller gets a fresh list each time, so results from separate calls never mix.
            TypedList<SqlColumn> columnsList = new TypedList<SqlColumn>();
            GetColumns(columnsList, condition);

            return columnsList;
        }

        /// <summary>
        /// 컬럼 목록 수집
        /// </summary>  
        /// <param name="column"></param>
        /// <param name="collector">Column list that collected</param>
        /// <returns></returns>
        private static void GetColumns(TypedList<SqlColumn> collector, SqlColumn column)
        {
            // Formula columns contribute only through their parameters; a null column or an
            // unmatched column type matches no branch and adds nothing.
            if (column is SqlFormulaColumn)
            {
                foreach (SqlExpression sqlExpression in ((SqlFormulaColumn) column).GetParameters())
                {
                    GetColumns(collector, sqlExpression);
                }
            }
            else if(column is SqlSubQueryColumn || column is SqlOperationColumn)
            {
                GetColumns(collector, column.GetExpr());
            }
            else if(column is SqlGeneralColumn)
            {
                // Only this branch adds to the list; every other path recurses toward it.
                collector.Add(column);
            }
        }

        /// <summary>
        /// 테이블 컬럼 목록 수집
        /// </summary>  
        /// <param name="collector">Column set</param>
        /// <param name="table">Table set</param>
        /// <returns></returns>
        private static void GetColumns(TypedList<SqlColumn> collector, SqlTable table)
        {
            // The table's own query is walked before its join, so a null table reaching this
            // overload fails at this call rather than being skipped.
            GetColumns(collector, table.GetQuery());

            var join = table.GetJoin();

            // The join condition, the joined table and the table-valued function are walked only
            // when the join is a SqlJoin.
            if (join is SqlJoin)
            {
                GetColumns(collector, join.GetCondition());
                GetColumns(collector, join.GetTable());
                // The cast routes the table-valued function to the column overload; a null value
                // adds nothing there.
                GetColumns(collector, ((SqlColumn)table.GetTableValueFunction()));
            }
        }

        /// <summary>
        /// 질의문 컬럼 목록 수집
        /// </summary>  
        /// <param name="collector">column list that collected</param>
        /// <param name="node">Query statement</param>
        /// <returns></returns>
        private static void GetColumns(TypedList<SqlColumn> collector, SqlQueryStatement node)
        {
            if (node is SqlSelectUnionStatement)
            {
                var select = (SqlSelectUnionStatement) node;

                // Nested unions recurse through both sides, so the left branch's columns precede
                // the right branch's.
                GetColumns(collector, select.GetLeft());
                GetColumns(collector, select.GetRight());
            }
            else if (node is SqlSelectStatement)
            {
                var select = (SqlSelectStatement) node;

                // Select-list columns go in first, then criteria columns, then FROM-table columns,
                // and the collected order follows this.
                foreach (SqlColumn column in select.GetColumns())
                {
                    GetColumns(collector, column);
                }

                // get columns from criteria
                GetColumns(collector, select.GetCriteria());

                foreach (SqlTable table in select.GetTables())
                {
                    GetColumns(collector, table);
                }
            }
        }

        /// <summary>
        /// 컬럼정보 수집
        /// </summary>  
        /// <param name="collector">Column Collection</param>
        /// <param name="node">조건문</param>
        /// <returns></returns>
        private static void GetColumns(TypedList<SqlColumn> collector, SqlExpression node)
        {
            if (node is SqlColumn)
            {
                GetColumns(collector, (SqlColumn)node);
            }
            else if (node is SqlSubQueryExpression)
            {
                // A subquery expression is walked as a full query, so columns inside nested
                // selects are collected too.
                GetColumns(collector, ((SqlSubQueryExpression)node).GetQuery());
            }
            else if (node is SqlOperationExpression)
            {
                GetColumns(collector, ((SqlOperationExpression)node).GetLeft());
                GetColumns(collector, ((SqlOperationExpression)node).GetRight());
            }
            else if (node is SqlConditionNode)
            {
                // Condition nodes met inside an expression hand off to the condition overload.
                GetColumns(collector, (SqlConditionNode)node);
            }
            else if (node is SqlExpressionList)
            {
                var exprList = ((SqlExpressionList)node).GetExprList();

                // List elements are walked in index order; an empty list adds nothing.
                for (int iter = 0; iter < exprList.Length; iter++)
                {
                    GetColumns(collector, exprList[iter]);
                }
            }
        }

        /// <summary>
        /// 조건문 컬럼 목록 수집
        /// </summary>  
        /// <param name="collector">column list that collected</param>
        /// <param name="node">Condition statement</param>
        /// <returns></returns>
        private static void GetColumns(TypedList<SqlColumn> collector, SqlConditionNode node)
        {
            // A null node or an unmatched condition type falls through every branch and adds
            // nothing.
            if (node is SqlCondition)
            {
                var cond = (SqlCondition) node;
                GetColumns(collector, cond.GetLeft());
                GetColumns(collector, cond.GetRight());
            }
            else if (node is SqlConditionNot)
            {
                var cond = (SqlConditionNot) node;
                GetColumns(collector, cond.GetCondition());
            }
            else if (node is SqlConditionExists)
            {
                var cond = (SqlConditionExists) node;
                GetColumns(collector, cond.GetSubQuery());
            }
            else if (node is SqlConditionInSelect)
            {
                var cond = (SqlConditionInSelect) node;
                GetColumns(collector, cond.GetLeft());

                var value = cond.GetRight();
                if (value != null)
                {
                    // The right side of an IN-select is its subquery.
                    GetColumns(collector, value);
                }
            }
            else if (node is SqlCriteria)
            {
                var cond = (SqlCriteria) node;
                // The right operand is considered only when a left operand exists.
                if (((SqlCriteria) cond).GetLeft() != null)
                {
                    GetColumns(collector, ((SqlCriteria) cond).GetLeft());

                    // When StringUtil.ru is true for "PREDICT TRUE" and the custom operator, the
                    // right operand is skipped.
                    if (!StringUtil.ru("PREDICT TRUE", cond.GetCustomOp()))
                        GetColumns(collector, cond.GetRight());
                }

                // The escape expression is walked even when the left operand is null.
                GetColumns(collector, cond.GetEscape());
            }
        }
    }
}
