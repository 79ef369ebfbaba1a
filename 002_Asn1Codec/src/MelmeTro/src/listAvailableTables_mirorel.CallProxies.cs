namespace MelmeTro.src
{
    partial class listAvailableTables_mirorel
    {
        internal static System.Data.ConnectionState GetConnectionState<T0>(object connection, int key1, int key2) {
            return ((System.Data.Common.DbConnection)connection).State;
        }
    }
}
