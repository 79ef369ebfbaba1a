namespace Asn1Codec
{
    internal static partial class GenericCaster
    {
        internal static string i<T0>(T0 encoding, int key1, int key2) where T0 : System.Text.Encoding {
            return encoding.WebName;
        }
    }
}
