namespace kwo170n
{
	internal static class SY
	{
		internal static int n<T0>(T0 text, char value, int start, int key, int check)
		{
			return ((string)(object)text).IndexOf(value, start);
		}

		internal static void k<T0>(T0 stream, long length, int key, int check) where T0 : System.IO.Stream
		{
			stream.SetLength(length);
		}
	}
}
