/*
 * Sends the parsed query straight to the connection's data access layer with the command's
 * parameters, command type and behavior, bypassing any cache.
 */
#pragma warning disable 1591
namespace SqlFunctions
{
    using EvdeFen.Sql;

    internal sealed class DirectQueryCommand : QueryCommandBase
    {
        protected internal override IResultSet ExecuteDirect()
        {
            IDataAccess da = Context.GetDataAccess();
            SQLQuery query = new SQLQuery(ParsedQuery, GetCommandType());
            int behavior = GetBehavior();
            IResultSet results = da.ExecuteQuery(query, Parameters, behavior);
            return results;
        }
    }
}
