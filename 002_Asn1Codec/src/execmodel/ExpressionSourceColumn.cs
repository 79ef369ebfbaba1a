/*
 * Represents a computed or literal value that has no real table behind it. Every instance is bound
 * to one shared SqlTable built from SourceColumn.ConstantReference, and it uses that same
 * reference as its target recordset.
 */
using EvdeFen.Sql;
using Asn1Codec;
namespace execmodel
{
    public class ExpressionSourceColumn : SourcePath
    {
        private static SqlTable Const = new SqlTable(SourceColumn.ConstantReference);
        internal EvdeFen.Sql.IDataConnection connection;
        internal string expressionText;
        internal bool isLiteral;
        internal IQueryContext queryContext;
        internal bool isResolved;
        internal ExpressionSourceColumn(SqlValueExpression feedingValue, IOperator parentOperator, string alias) : this(feedingValue, parentOperator, alias, alias)
        {
        }
        /// <summary>
        /// The one expression fills both the projected primitive and the value expression. Because
        /// it is non-null, IsStaticValue returns true for these columns.
        /// </summary>
        protected ExpressionSourceColumn(SqlExpression feedingExpression, IOperator parentOperator, string name, string alias): base(feedingExpression, feedingExpression, name, ExpressionSourceColumn.Const, alias, SourceColumn.ConstantReference, parentOperator)
        {
        }
        private ExpressionSourceColumn(ExpressionSourceColumn source): base(source)
        {
        }

        protected override SourceColumn OnMakeCopy()
        {
            return new ExpressionSourceColumn(this) as SourceColumn;
        }
    }
}
