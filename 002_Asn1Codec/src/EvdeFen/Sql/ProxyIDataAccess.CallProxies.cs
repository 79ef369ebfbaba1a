namespace EvdeFen.Sql
{
    public partial class ProxyIDataAccess
    {
        internal static bool TryCreateUri<T0>(object text, System.UriKind kind, ref System.Uri uri, int key1, int key2) {
            return System.Uri.TryCreate((string)text, kind, out uri);
        }

        /// <summary>Call proxy: the bytes as Base64 text.</summary>
        internal static string ToBase64Text(byte[] data, int key1, char key2) {
            return System.Convert.ToBase64String(data);
        }
    }
}
