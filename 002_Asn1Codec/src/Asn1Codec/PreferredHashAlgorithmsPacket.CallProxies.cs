namespace Asn1Codec
{
	internal partial class PreferredHashAlgorithmsPacket
	{
		/// <summary>Call proxy: the contents of the memory stream.</summary>
		internal static byte[] y<T0>(T0 stream, int key1, int key2) where T0 : System.IO.MemoryStream
		{
			return stream.ToArray();
		}
	}
}
