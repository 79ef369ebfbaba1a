namespace EvdeFen.Sql
{
    public partial class SchemaInfo
    {
        internal static void k<T0, T1>(object response, object fileName, bool readIntoMemory, int key1, int key2) {
            ((System.Web.HttpResponse)response).WriteFile((string)fileName, readIntoMemory);
        }
    }
}
