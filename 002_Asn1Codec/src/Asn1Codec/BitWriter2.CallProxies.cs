namespace Asn1Codec
{
	internal sealed partial class BitWriter2
	{
		/// <summary>Call proxy: whether the stream can seek.</summary>
		internal static bool l<T0>(T0 stream, int key1, int key2) where T0 : System.IO.Stream
		{
			return stream.CanSeek;
		}
	}
}
