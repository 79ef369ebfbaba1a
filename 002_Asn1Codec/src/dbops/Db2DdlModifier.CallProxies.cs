namespace dbops
{
    partial class DB2DataAccess
    {
        internal partial class Db2DdlModifier
        {
            internal static void SetRequestMethod<T0, T1>(object request, string method, int key1, int key2) {
                ((System.Net.WebRequest)request).Method = method;
            }
        }
    }
}
