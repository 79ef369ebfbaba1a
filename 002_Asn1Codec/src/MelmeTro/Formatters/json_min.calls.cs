namespace MelmeTro.Formatters
{
    public partial class json_min
    {
        internal static bool TryParseAddress<T0>(object text, ref System.Net.IPAddress address, int key1, int key2) {
            return System.Net.IPAddress.TryParse((string)text, out address);
        }
    }
}
