namespace Ciphers
{
	/// <summary>
	/// Call helper for stream writes, and the payload buffer of FeedReader.
	/// </summary>
	internal sealed class SequenceState
	{
		internal static void WriteChunk<T0>(T0 stream, byte[] buffer, int offset, int count, int key1, int key2) where T0 : System.IO.Stream
		{
			stream.Write(buffer, offset, count);
		}

		internal sealed class PayloadBuffer
		{
			internal byte[] Bytes;
			internal ObjectList Source;
		}
	}
}
