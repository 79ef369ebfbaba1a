namespace Asn1Codec
{
    internal static partial class EncodingHelper
    {
        internal static string s<T0>(T0 encoding, byte[] data, int offset, int count, int key1, int key2) where T0 : System.Text.Encoding {
            return encoding.GetString(data, offset, count);
        }
    }
}
