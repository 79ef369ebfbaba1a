/*
 * Runs a plain select by wrapping the parser and command type in an SQLQuery and executing it
 * through the connection's data access with the bound parameters and behavior.
 */
using EvdeFen.Sql;

namespace Asn1Codec
{
    internal sealed class SelectCommand : StandardStatement
    {
        protected internal override IResultSet ExecuteSelect()
        {
            IDataAccess dataAccess = ConnectionContext.GetDataAccess();
            SQLQuery query = new SQLQuery(Parser, GetCommandType());
            int behavior = GetBehavior();
            return dataAccess.ExecuteQuery(query, Parameters, behavior);
        }

        public SelectCommand()
        {
        }
    }
}
