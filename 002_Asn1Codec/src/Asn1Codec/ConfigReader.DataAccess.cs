namespace Asn1Codec
{
    using EvdeFen.Sql;

    public static partial class ConfigReader
    {
        /// <summary>
        /// The data access of the API server's provider for a connection's options: the tables,
        /// views and procedures of the script files in the connection's Location
        /// (ForwardingConnection), over the provider's own sys_ scripts (ScriptedDataProvider), under
        /// the in-memory query engine (ExecModel), which filters, sorts and aggregates their rows.
        /// 006's twin is MySqlDbOptions.CreateDataAccess, its provider's data access.
        /// </summary>
        internal static IDataAccess K(DataAccessOptions options)
        {
            return new execmodel.ExecModel(new ForwardingConnection(new ScriptedDataProvider(null)));
        }
    }
}
