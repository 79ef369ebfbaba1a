namespace kwo170n
{
	internal static class MC
	{
		internal static void b<T0>(T0 stream, long position, int key, int check) where T0 : System.IO.Stream
		{
			stream.Position = position;
		}
	}
}
