namespace Asn1Codec
{
    public partial class ChunkWriter
    {
        /// <summary>Call proxy: writes count bytes of buffer from offset to the stream.</summary>
        internal static void WriteChunks<T0>(T0 stream, byte[] buffer, int offset, int count, int key1, int key2) where T0 : System.IO.Stream
        {
            stream.Write(buffer, offset, count);
        }
    }
}
