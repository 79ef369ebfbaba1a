namespace EvdeFen.Functions
{
    public partial class RIGHT
    {
        internal static int ReadChars<T0>(object reader, char[] buffer, int index, int count, int key1, int key2) {
            return ((System.IO.TextReader)reader).Read(buffer, index, count);
        }
    }
}
