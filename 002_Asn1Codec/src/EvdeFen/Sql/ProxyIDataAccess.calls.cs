namespace EvdeFen.Sql
{
    public partial class ProxyIDataAccess
    {
        internal static bool TryCreateUri<T0>(object text, System.UriKind kind, ref System.Uri uri, int key1, int key2) {
            return System.Uri.TryCreate((string)text, kind, out uri);
        }
    }
}
