using EvdeFen.Sql;
using Asn1Codec;

namespace MelmeTro.Formatters
{
    public partial class current_date
    {
        /// <summary>
        /// The statement state of an Asn1Codec.ResultSetWrapper: a value, filled in place by its
        /// constructor.
        /// </summary>
        internal struct SqlStatementInfo
        {
            internal ApiServerConnectionBase Connection;
            internal SqlTable Table;
            internal SqlParser Parser;
            internal IResultSet ResultSet;
        }
    }
}
