namespace SqlFunctions
{
    /// <summary>
    /// A StreamWrapper over an in-memory stream that can report its length,
    /// return its contents and be reset.
    /// </summary>
	internal sealed class MemoryBuffer : StreamWrapper
	{
        public long GetLength()
        {
            long v = this.innerStream.Length;
            return v;
        }

        public byte[] ToByteArray2()
        {
            byte[] v = ToByteArray();
            return v;
        }

        public void Reset()
        {
            // Empties the stream, so the next write starts at offset 0.
            this.innerStream.Position = 0;
            this.innerStream.SetLength(0);
        }
	}
}
