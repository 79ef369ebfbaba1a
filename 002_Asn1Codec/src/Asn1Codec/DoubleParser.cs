/*
 * Queues appended bytes in a ByteBuilder and serves them one at a time through a cursor, where -1
 * means nothing has been consumed yet. ReadInternalByte moves the cursor forward. On running past
 * the end, it resets both the buffer and the cursor and returns -1.
 */
namespace Asn1Codec
{
    internal sealed class DoubleParser : Ciphers.ByteSourceStream
    {
        private ByteBuilder buffer;
        private int position;

        public DoubleParser()
        {
            this.buffer = new ByteBuilder();
            this.position = -1;
        }
        public void AppendBytes(byte[] k)
        {
            this.buffer.Append(k);
        }
        public void AppendRange(byte[] k, int j, int i)
        {
            this.buffer.AppendSegment(k, j, i);
        }
        public void DiscardConsumed()
        {
            if (this.position >= 0 && this.buffer.GetLength() > 0)
            {
                // Removes position + 1 bytes, those up to and including the cursor; with 5 bytes
                // buffered and two read (position 1), 2 are removed and the cursor returns to -1.
                this.buffer.RemoveRange(0, this.position + 1);
                this.position = -1;
            }
        }
        public override int ReadInternalByte()
        {
            this.position++;
            if (this.position >= 0 && this.position < this.buffer.GetLength())
            {
                // Masking with 0xff keeps the result in 0 to 255, so only the end-of-data path
                // yields -1.
                return this.buffer.ByteAt(this.position) & 0xff;
            }
            else
            {
                this.position = -1;
                this.buffer.Reset();
                return -1;
            }
        }
        public override int AvailableBytes()
        {
            if (this.position < 0)
            {
                return this.buffer.GetLength();
            }
            else
            {
                // Counts the bytes after the cursor: 5 buffered with position 1 gives 5 - 1 - 1 =
                // 3.
                return this.buffer.GetLength() - this.position - 1;
            }
        }
        public override void Close()
        {
            this.buffer.Reset();
            this.position = -1;
        }
    }
}
