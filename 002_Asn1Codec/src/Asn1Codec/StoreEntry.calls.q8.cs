namespace Asn1Codec
{
	internal sealed partial class StoreEntry
	{
		/// <summary>Call proxy: writes one byte to the stream.</summary>
		internal static void WriteByteTo<T0>(T0 stream, byte value, int key1, int key2) where T0 : System.IO.Stream
		{
			stream.WriteByte(value);
		}
	}
}
