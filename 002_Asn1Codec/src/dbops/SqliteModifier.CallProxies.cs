namespace dbops
{
    partial class SQLiteDataAccess
    {
        internal partial class SqliteModifier
        {
            internal static System.Reflection.PropertyInfo FindPropertyByName<T0, T1>(object type, object name, int key1, int key2) {
                return ((System.Type)type).GetProperty((string)name);
            }

            internal static string GetNamespaceName<T0>(object type, int key1, int key2) {
                return ((System.Type)type).Namespace;
            }
        }
    }
}
