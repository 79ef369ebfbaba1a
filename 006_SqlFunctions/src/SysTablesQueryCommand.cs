/*
 * Executes the parsed query on the connection's data access layer with the command's parameters,
 * command type and behavior, and returns that result set.
 */
#pragma warning disable 1591
namespace SqlFunctions
{
    using EvdeFen.Sql;

    internal sealed class SysTablesQueryCommand : StatementBase
    {
        protected internal override IResultSet CreateResultSet()
        {
            SQLQuery query = new SQLQuery(ParsedQuery, CommandType);
            return Context.GetDataAccess().ExecuteQuery(query, Parameters, Behavior);
        }
    }
}
