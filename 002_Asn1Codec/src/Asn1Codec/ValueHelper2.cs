using System.IO;

namespace Asn1Codec
{
    internal static class ValueHelper2
    {
        internal static string ConvertToString<T>(T value, int key1, int key2)
        {
            return value.ToString();
        }

        internal static void FlushStream<T>(T stream, int key1, int key2) where T : Stream
        {
            stream.Flush();
        }
    }
}
