namespace Asn1Codec
{
	public partial class TabularData
	{
		/// <summary>Call proxy: whether the stream can be read.</summary>
		internal static bool CanReadStream<T0>(T0 stream, int key1, int key2) where T0 : System.IO.Stream
		{
			return stream.CanRead;
		}
	}
}
