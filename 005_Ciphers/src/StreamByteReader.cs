namespace Ciphers
{
	/// <summary>
	/// Call helper that reads one byte of a stream.
	/// </summary>
	internal static class StreamByteReader
	{
		internal static int ReadStreamByte<T0>(T0 stream, int key1, int key2) where T0 : System.IO.Stream
		{
			return stream.ReadByte();
		}
	}
}
