namespace MelmeTro.Formatters
{
    public partial class json_min
    {
        internal static bool TryParseAddress<T0>(T0 text, ref System.Net.IPAddress address, int key1, int key2) {
            return System.Net.IPAddress.TryParse((string)(object)text, out address);
        }
    }
}
