namespace kwo170n
{
	internal static class TextReaderReadProxy
	{
		internal static int e<T0>(T0 reader, char[] buffer, int offset, int count, int key, int check) where T0 : System.IO.TextReader
		{
			return reader.Read(buffer, offset, count);
		}

		/// <summary>
		/// The position, the list of names and the all-settings flag, held by ETM.
		/// </summary>
		internal sealed class K
		{
			internal int k;

			internal T<string> x;

			internal bool y;
		}
	}
}
