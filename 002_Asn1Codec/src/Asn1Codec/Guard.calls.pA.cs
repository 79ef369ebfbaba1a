namespace Asn1Codec
{
    internal static partial class Guard
    {
        internal static void CloseStream<T0>(T0 stream, int key1, int key2) where T0 : System.IO.Stream {
            stream.Close();
        }
    }
}
