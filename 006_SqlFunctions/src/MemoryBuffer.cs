namespace SqlFunctions
{
    /// <summary>
    /// A StreamWrapper over an in-memory stream that can report its length,
    /// return its contents and be reset.
    /// </summary>
	internal sealed class MemoryBuffer : StreamWrapper
	{
        public long n()
        {
            return this.innerStream.Length;
        }

        public byte[] S()
        {
            return ToByteArray();
        }

        public void g()
        {
            // Empties the stream, so the next write starts at offset 0.
            this.innerStream.Position = 0;
            this.innerStream.SetLength(0);
        }

        public void pj(int value) { Write(value); }

        public void pj(byte[] data) { Write(data); }

        public void sd(byte[] data, int offset, int count) { WriteRange(data, offset, count); }

        public byte[] GetBytes() { return ToByteArray(); }
	}
}
