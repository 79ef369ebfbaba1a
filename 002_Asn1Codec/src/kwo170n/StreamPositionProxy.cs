namespace kwo170n
{
	internal static class StreamPositionProxy
	{
		internal static long A<T0>(T0 stream, int key, int check) where T0 : System.IO.Stream
		{
			return stream.Position;
		}
	}
}
