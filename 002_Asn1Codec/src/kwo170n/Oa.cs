namespace kwo170n
{
	internal static class Oa
	{
		internal static long C<T0>(T0 stream, long offset, System.IO.SeekOrigin origin, int key, int check) where T0 : System.IO.Stream
		{
			return stream.Seek(offset, origin);
		}
	}
}
