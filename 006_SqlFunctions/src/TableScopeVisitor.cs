/*
 * Rewrites columns of a statement according to the inherited _clause and _statement values. In
 * criteria and HAVING, general columns are rebound by name to the table given at construction. In
 * ORDER BY and GROUP BY they go through ResolveColumn against the select list. Formula parameters
 * are rebound only in criteria. Subquery columns, EXISTS and IN-select conditions are returned
 * unchanged. Operation and constant columns are also returned unchanged.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    sealed class TableScopeVisitor : SqlModifier
    {
        private SqlTable table;

        public TableScopeVisitor(SqlTable table)
        {
            this.table = table;
        }

        protected override SqlColumn Visit(SqlColumn column)
        {
            if (column is SqlGeneralColumn) {
                if (_clause == CLAUSE_TYPE.CRITERIA || _clause == CLAUSE_TYPE.HAVING)
                {
                    // The new column carries only the name and the scoped table, so any alias or
                    // original table qualifier is dropped.
                    column = new SqlGeneralColumn(table, column.GetColumnName());
                }
                else if (_clause == CLAUSE_TYPE.ORDERBY)
                {
                    column = Asn1Codec.SqlQueryRewriter.ResolveColumn(column, _statement.GetColumns());
                }
                else if (_clause == CLAUSE_TYPE.GROUPBY)
                {
                    column = Asn1Codec.SqlQueryRewriter.ResolveColumn(column, _statement.GetColumns());
                }
            }
            else if (
                column is SqlOperationColumn ||
                column is SqlConstantColumn)
                {
                
                }
            else if (column is SqlFormulaColumn)
            {
                if (_clause == CLAUSE_TYPE.CRITERIA)
                {
                    SqlFormulaColumn formula = (SqlFormulaColumn) column;
                    SqlCollection<SqlExpression> parameters = new SqlCollection<SqlExpression>();

                    foreach (SqlExpression expr in formula.GetParameters())
                    {
                        // Each parameter is passed to Visit. The rebuilt formula keeps the name
                        // but not any alias or over clause.
                        parameters.Add(Visit(expr));
                    }

                    column = new SqlFormulaColumn(formula.GetColumnName(), parameters);
                }
            } else if (column is SqlSubQueryColumn)
            {
                return column;
            }

            return (column);
        }

        protected override SqlOrderSpec Visit(SqlOrderSpec order)
        {
            if (_clause == CLAUSE_TYPE.ORDERBY)
            {
                if (order.GetExpr() is SqlColumn)
                {
                    SqlColumn column = Visit((SqlColumn)(order.GetExpr()));
                    // Rebuilt with the visited column, keeping direction and nulls settings;
                    // outside ORDER BY the spec is returned as it is.
                    order = new SqlOrderSpec(column, order.GetOrder(), order.IsNullsFirst(), order.HasNulls());
                }
            }

            return (order);
        }

        protected override SqlConditionNode Visit(SqlConditionNode node)
        {
            // These return early, so columns inside the subquery are not rebound to the outer
            // table.
            if (node is SqlConditionExists)
            {
                return node;
            } else if (node is SqlConditionInSelect)
            {
                return node;
            }

            return base.Visit(node);
        }

    }
}
