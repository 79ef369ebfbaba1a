namespace SqlFunctions
{
    /// <summary>
    /// A positioned reader over packet bytes (implemented by PacketReaderBase).
    /// </summary>
    internal interface IBinaryReader
    {
        void Mark();
        void Reset();
        void SeekTo(int position);
        int RemainingCount();
        bool ReadBool();
        void Skip(int count);
        int ReadBytes(byte[] buffer, int offset, int count);
    }
}
