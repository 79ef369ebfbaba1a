namespace SqlFunctions
{
    /// <summary>
    /// A stream read and written in blocks, with its position, seeking and state.
    /// </summary>
    internal interface IBlockStream
    {
        bool CanSeek();
        bool CanWrite();
        bool IsAtEnd();
        bool IsClosed();
        bool IsReady();
        void WriteTo(long offset, Asn1Codec.SeekDirection origin);
        int ReadBuffer(byte[] buffer);
        int Read(byte[] buffer, int offset, int count);
        void Write(byte[] buffer);
        void WriteRange(byte[] buffer, int offset, int count);
        void Seek(long count);
        void SetLength(long count);
        void SetBufferSize(int size);
        void Flush();
        void Close();
        long GetPosition();
    }
}
