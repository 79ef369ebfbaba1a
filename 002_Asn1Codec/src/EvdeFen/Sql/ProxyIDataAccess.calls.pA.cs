namespace EvdeFen.Sql
{
    public partial class ProxyIDataAccess
    {
        /// <summary>Call proxy: the bytes as Base64 text.</summary>
        internal static string ToBase64Text(byte[] data, int key1, char key2) {
            return System.Convert.ToBase64String(data);
        }
    }
}
