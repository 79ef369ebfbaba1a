namespace Asn1Codec
{
	internal static partial class StreamHelper
	{
		/// <summary>Call proxy: the length of the stream.</summary>
		internal static long x<T0>(T0 stream, int key1, int key2) where T0 : System.IO.Stream
		{
			return stream.Length;
		}
	}
}
