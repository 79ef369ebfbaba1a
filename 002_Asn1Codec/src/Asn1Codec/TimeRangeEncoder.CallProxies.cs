namespace Asn1Codec
{
	internal sealed partial class TimeRangeEncoder
	{
		/// <summary>Call proxy: reads up to count bytes into the buffer.</summary>
		internal static int ReadBytes<T0>(T0 reader, byte[] buffer, int index, int count, int key1, int key2) where T0 : System.IO.BinaryReader
		{
			return reader.Read(buffer, index, count);
		}
	}
}
