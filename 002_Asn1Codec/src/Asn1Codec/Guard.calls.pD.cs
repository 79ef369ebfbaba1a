using System.IO;

namespace Asn1Codec
{
	/// <summary>Call proxy: close a stream.</summary>
	internal static partial class Guard
	{
		internal static void Close<T0>(T0 stream, int key1, int key2) where T0 : Stream
		{
			stream.Close();
		}
	}
}
