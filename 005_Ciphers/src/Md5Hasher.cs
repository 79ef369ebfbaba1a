namespace Ciphers
{
	/// <summary>
	/// Call helpers for whether a stream can seek and for the text encoding.
	/// </summary>
	internal static class Md5Hasher
	{
		internal static bool IsStreamSeekable<T0>(T0 stream, int key1, int key2) where T0 : System.IO.Stream
		{
			return stream.CanSeek;
		}

		/// <summary>UTF-8, the encoding EncodingUtilities' EncodeUtf8 and its decoding twin ask for.</summary>
		internal static System.Text.Encoding SelectEncoding(int key1, int key2)
		{
			return System.Text.Encoding.UTF8;
		}
	}
}
