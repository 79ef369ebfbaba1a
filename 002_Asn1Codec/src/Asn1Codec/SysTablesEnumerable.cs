/*
 * Wraps the parser and command type in a query and executes it with the parameters and behavior on
 * the connection's data access.
 */
using EvdeFen.Sql;

namespace Asn1Codec
{
    internal sealed partial class SysTablesEnumerable : BaseDataStatement
    {
        protected internal override IResultSet CreateResultSet()
        {
            var query = new SQLQuery(Parser, CommandType);

            return ConnectionContext.GetDataAccess().ExecuteQuery(query, Parameters, Behavior);
        }
    }
}
