using System.IO;

namespace Asn1Codec
{
	internal sealed partial class ReflectiveCryptoConfig
	{
		/// <summary>Call proxy: read from a stream.</summary>
		internal static int ReadFromStream<T0>(T0 stream, byte[] buffer, int offset, int count, int key1, int key2) where T0 : Stream
		{
			return stream.Read(buffer, offset, count);
		}
	}
}
