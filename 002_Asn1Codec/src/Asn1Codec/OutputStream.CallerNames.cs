namespace Asn1Codec
{
    public partial class OutputStream
    {
        public void A(byte[] buffer, int offset, int count) { this.Write(buffer, offset, count); }

        /// <summary>The length of what the stream holds; for a memory output, the bytes written.</summary>
        public long S()
        {
            return this.o.Length;
        }
    }
}
