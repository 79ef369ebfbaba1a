namespace dbops
{
    partial class PostGreSQLDataAccess
    {
        internal partial class PostgreSqlDdlModifier
        {
            internal static void Q<T0>(object array, int key1, int key2) {
                System.Array.Reverse((System.Array)array);
            }
        }
    }
}
