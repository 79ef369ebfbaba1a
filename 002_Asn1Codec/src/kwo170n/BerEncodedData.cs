namespace kwo170n
{
    internal sealed class BerEncodedData
    {
        internal byte[] data;
        internal int count = 0;

        // BerEncodingBuffer (BerEncodingBuffer.cs) reads and sets the bytes as T and the count as gfd.
        internal byte[] T
        {
            get { return data; }
            set { data = value; }
        }

        internal int gfd
        {
            get { return count; }
            set { count = value; }
        }
    }
}
