/*
 * Passes the parsed query, parameters, command type and behavior to the connection's data access
 * layer and returns the result set it produces.
 */
#pragma warning disable 1591
namespace SqlFunctions
{
    using EvdeFen.Sql;

    internal sealed class SysTablesRawCommand : StatementBase
    {
        protected internal override IResultSet CreateResultSet()
        {
            SQLQuery query = new SQLQuery(ParsedQuery, CommandType);
            IResultSet results = Context.GetDataAccess().ExecuteQuery(query, Parameters, Behavior);
            return results;
        }
    }
}
