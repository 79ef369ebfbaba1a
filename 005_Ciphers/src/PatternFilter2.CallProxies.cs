namespace Ciphers
{
	internal sealed partial class PatternFilter2
	{
    internal static bool ContainsItem<T0, T1>(T0 list, T1 item, int key1, int key2) where T0 : System.Collections.ArrayList
    {
        return list.Contains(item);
    }
	    internal static int ReadBlock<T0>(T0 reader, char[] buffer, int index, int count, int key1, int key2) where T0 : System.IO.TextReader
    {
        return reader.Read(buffer, index, count);
    }
}
}
