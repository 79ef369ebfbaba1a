/*
 * Runs the parsed query on the connection's data access layer with the command's parameters,
 * command type and behavior, and returns its result set as is.
 */
using EvdeFen.Sql;

#pragma warning disable 1591
namespace SqlFunctions
{
    internal sealed class PlainQueryCommand : StatementBase
    {
        protected internal override IResultSet CreateResultSet()
        {
            SQLQuery query = new SQLQuery(ParsedQuery, CommandType);
            IResultSet results = Context.GetDataAccess().ExecuteQuery(query, Parameters, Behavior);
            return results;
        }
    }
}
