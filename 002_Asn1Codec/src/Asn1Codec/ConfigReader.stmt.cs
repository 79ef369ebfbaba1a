namespace Asn1Codec
{
    using EvdeFen.Sql;

    public static partial class ConfigReader
    {
        /// <summary>
        /// The data access of the API server's provider for a connection's options: the scripted
        /// data access, which runs the connection's table scripts (006's twin is
        /// MySqlDbOptions.CreateDataAccess, its provider's data access).
        /// </summary>
        internal static IDataAccess K(DataAccessOptions options)
        {
            return new ScriptedDataProvider(null);
        }
    }
}
