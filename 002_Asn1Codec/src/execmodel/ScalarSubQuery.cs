/*
 * Represents a subquery that must yield one value. A result is accepted only with exactly one
 * column and at most one affected row. The value is read from the first row's first column using
 * that column's metadata type, or is the null constant when no row exists.
 */
using EvdeFen.Sql;

namespace execmodel {
    public partial class ScalarSubQuery : SubQueryExecutor {

        internal ScalarSubQuery(SqlSubQueryExpression wrappedSql, string levelMappingAlias, IOperator parent, IDataAccessExt queryExecutor, IDataConnection connection)
            : base(wrappedSql, levelMappingAlias, parent, queryExecutor, connection, true) {
        }

        /// <summary>
        /// Copies carry the same five constructor arguments.
        /// </summary>
        protected override SourceColumn CreateNewInstance(SqlSubQueryExpression wrappedSql, string levelMappingAlias, IOperator parent, IDataAccessExt queryExecutor, IDataConnection connection) {
            return new ScalarSubQuery(wrappedSql, levelMappingAlias, parent, queryExecutor, connection) as SourceColumn;
        }

        protected override bool OnValidateQueryResult(IResultSet subQueryResult) {
            bool ready = subQueryResult.GetColumnCount() == 1
                && subQueryResult.GetRowsAffected() <= 1;
            return ready;
        }

        protected override IValue OnAcceptQueryResult(IResultSet subQueryResult) {
            return subQueryResult.Next() ? (IValue)new Value(subQueryResult.GetValue(0, subQueryResult.GetMetadata()[0].GetDataType())) : Constant.NullValue;
        }
    }
}
