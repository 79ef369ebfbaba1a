namespace Asn1Codec
{
	internal static partial class PassthroughInputStream
	{
		/// <summary>Call proxy: the next byte of the stream, or -1 at its end.</summary>
		internal static int K<T0>(T0 stream, int key1, int key2) where T0 : System.IO.Stream
		{
			return stream.ReadByte();
		}
	}
}
