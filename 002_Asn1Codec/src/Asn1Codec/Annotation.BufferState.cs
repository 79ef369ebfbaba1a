namespace Asn1Codec
{
    internal sealed partial class Annotation
    {
        /// <summary>A ByteBuffer2's bytes (Buffer), the count in use (Size) and its charset name (Label).</summary>
        internal sealed class BufferState
        {
            internal byte[] Buffer;
            internal int Size;
            internal string Label;
        }
    }
}
