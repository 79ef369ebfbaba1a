namespace MelmeTro.help.odata
{
    partial class pg_RSBenum_rst
    {
        internal static System.Data.Common.DbCommand BuildDbCommand<T0>(object connection, int key1, int key2) {
            return ((System.Data.Common.DbConnection)connection).CreateCommand();
        }
    }
}
