namespace SqlFunctions
{
    /// <summary>
    /// A growable packet writer (implemented by PacketWriterBase).
    /// </summary>
    internal interface IBinaryWriter
    {
        void WriteRaw(byte[] data, int offset, int count);
        int Length();
        byte[] ToArray();
        void Reset();
    }
}
