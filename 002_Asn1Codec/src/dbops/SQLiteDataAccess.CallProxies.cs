namespace dbops
{
    public partial class SQLiteDataAccess
    {
        internal static System.Reflection.Assembly GetAssemblyOf<T0>(object type, int key1, int key2) {
            return ((System.Type)type).Assembly;
        }

        internal static System.Security.Cryptography.Oid ExtractOid<T0>(object data, int key1, int key2) {
            return ((System.Security.Cryptography.AsnEncodedData)data).Oid;
        }
    }
}
