namespace Asn1Codec
{
	internal sealed partial class ExplicitElement
	{
		/// <summary>Call proxy: the position of the stream.</summary>
		internal static long GetStreamLength<T0>(T0 stream, int key1, int key2) where T0 : System.IO.Stream
		{
			return stream.Position;
		}
	}
}
