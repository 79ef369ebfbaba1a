namespace dbops
{
    partial class SQLiteDataAccess
    {
        internal static System.Reflection.Assembly GetAssemblyOf<T0>(object type, int key1, int key2) {
            return ((System.Type)type).Assembly;
        }
    }
}
