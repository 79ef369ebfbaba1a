/*
 * Runs union select statements, reading the row limit and offset from the statement's
 * SqlSelectUnionStatement.
 */
namespace execmodel
{
    using EvdeFen.Sql;

    public class UnionStatementExecutor : StatementExecutor
    {
        public UnionStatementExecutor(IDataConnection connection, IDataAccessExt dataAccess, ICompilationResult compiledResult) : base(connection, dataAccess, compiledResult)
        {
        }

        protected override int GetLimit(Statement<IDataConnection> statement)
        {
            // If the SQL statement is not a SqlSelectUnionStatement, the as cast yields null and
            // this call throws NullReferenceException; GetOffset behaves the same way.
            return (statement.GetSqlStatement() as SqlSelectUnionStatement).GetLimit();
        }

        protected override int GetOffset(Statement<IDataConnection> statement)
        {
            return (statement.GetSqlStatement() as SqlSelectUnionStatement).GetOffset();
        }
    }
}
