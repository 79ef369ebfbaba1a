namespace Asn1Codec
{
    internal sealed partial class NullTag
    {
        /// <summary>Call proxy: moves the stream to the given position.</summary>
        internal static void TransformStream<T0>(T0 stream, long position, int key1, char key2) where T0 : System.IO.Stream
        {
            stream.Position = position;
        }
    }
}
