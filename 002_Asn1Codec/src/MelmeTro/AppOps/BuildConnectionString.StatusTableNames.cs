using EvdeFen.Sql;

namespace MelmeTro.AppOps
{
    public partial class BuildConnectionString
    {
        /// <summary>
        /// The status table of a replication (Asn1Codec.ReplicateCommand2.ReplicateStatusRecord): its name,
        /// the last-run and info column names, and the data access that reads and writes it.
        /// </summary>
        internal sealed class StatusTableNames
        {
            internal string TableName;
            internal string LastRunColumn;
            internal string InfoColumn;
            internal IDataAccess DataAccess;
        }
    }
}
