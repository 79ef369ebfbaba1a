/*
 * Rewrites each binary operation into a formula column named EXPR. Its parameters are the operator
 * as a string value, then the rewritten left and right operands. So a + (b * c) becomes EXPR('+',
 * a, EXPR('*', b, c)). Anything that is not an operation goes to the base rewriter.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    sealed class FormulaRewriter : SqlExpressionRewriter
    {

        protected internal override SqlExpression RewriteExpression(SqlExpression expr)
        {
            if (!(expr is SqlOperationExpression)) return base.RewriteExpression(expr);
            SqlOperationExpression expr2 = (SqlOperationExpression)expr;
            SqlExpression exprLeft = expr2.GetLeft();
            SqlExpression exprRight = expr2.GetRight();
            SqlCollection<SqlExpression> parameters = new SqlCollection<SqlExpression>();
            parameters.Add(((SqlExpression)(new SqlValueExpression(SqlValueType.STRING, (expr2.GetOperatorAsString())))));
            parameters.Add(RewriteExpression(exprLeft));
            parameters.Add(RewriteExpression(exprRight));
            return new SqlFormulaColumn("EXPR", parameters);
        }

        protected internal override SqlColumn RewriteOperationColumn(SqlOperationColumn column)
        {
            SqlOperationExpression expr = ((SqlOperationExpression)(column.GetExpr()));
            SqlFormulaColumn formulaColumn = ((SqlFormulaColumn)(RewriteExpression(((SqlExpression)(expr)))));
            // The built formula has no alias, so the alias is taken from the original operation
            // column.
            return new SqlFormulaColumn(formulaColumn.GetColumnName(), column.GetAlias(), formulaColumn.GetParameters(), formulaColumn.GetOverClause());
        }

        protected internal override SqlColumn RewriteFormulaColumn(SqlFormulaColumn column)
        {
            // Flattens an EXPR formula that wraps one raw operation, e.g. EXPR(a + b), into
            // EXPR('+', a, b). The outer name, alias and over clause are kept.
            if (Utilities.EqualsIgnoreCase("EXPR", column.GetColumnName()) && column.GetParameters().Size() == 1 && (column.GetParameters().Get(0) is SqlOperationExpression))
            {
                SqlFormulaColumn wrap = ((SqlFormulaColumn)(RewriteExpression(column.GetParameters().Get(0))));
                return new SqlFormulaColumn(column.GetColumnName(), column.GetAlias(), wrap.GetParameters(), column.GetOverClause());
            }

            return base.RewriteFormulaColumn(column);
        }
    }
}
