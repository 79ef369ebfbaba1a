namespace Asn1Codec
{
    internal sealed partial class SelectElement2
    {
        internal sealed class ChunkState
        {
            internal EntryList reader;
            internal ByteBuffer3 cursor;
            internal ByteBuffer3 buffer;
            internal ByteBuffer3 pending;
            internal ByteBuffer3 current;
            internal StreamAdapter parser;
            internal int position;
            internal long offset;
            internal long length;
            internal long limit;
            internal int mode;
            internal bool isOpen;
            internal bool isDone;
            internal bool isEnd;
            internal bool isFirst;
            internal ChunkState()
            {
            }
        }
    }
}
