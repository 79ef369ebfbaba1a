/*
 * Groups a HeaderBlock with four ByteBuffer3 fields named Key, Iv, Payload and Tag, and Clear
 * resets all five together in one call.
 */
namespace Asn1Codec
{
    internal sealed class BufferSet
    {
        public void Clear()
        {
            this.Header.Y();
            this.Key.l();
            this.Iv.l();
            this.Payload.l();
            this.Tag.l();
        }

        public HeaderBlock Header = new HeaderBlock();
        public ByteBuffer3 Key = new ByteBuffer3();
        public ByteBuffer3 Iv = new ByteBuffer3();
        public ByteBuffer3 Payload = new ByteBuffer3();
        public ByteBuffer3 Tag = new ByteBuffer3();
    }
}
