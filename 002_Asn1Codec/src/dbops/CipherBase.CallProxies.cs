using System.Data;
using System.Data.Common;

namespace dbops
{
    internal static partial class CipherBase
    {
        internal static DataTable GetSchemaTable<T0, T1>(T0 connection, T1 collectionName, string[] restrictions, int key1, char key2) where T0 : DbConnection where T1 : class
        {
            return connection.GetSchema(collectionName as string, restrictions);
        }
    }
}
