using System.IO;

namespace Asn1Codec
{
	internal partial class SessionKeyPacket
	{
		/// <summary>Call proxy: a stream's length.</summary>
		internal static long GetStreamLength<T0>(T0 stream, int key1, int key2) where T0 : Stream
		{
			return stream.Length;
		}
	}
}
