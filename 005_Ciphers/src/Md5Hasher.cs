namespace Ciphers
{
	/// <summary>
	/// Call helper for whether a stream can seek.
	/// </summary>
	internal static class Md5Hasher
	{
		internal static bool IsStreamSeekable<T0>(T0 stream, int key1, int key2) where T0 : System.IO.Stream
		{
			return stream.CanSeek;
		}
	}
}
