using System.IO;

namespace Asn1Codec
{
	internal static partial class Guard
	{
		/// <summary>Call proxy: close a stream.</summary>
		internal static void l<T0>(T0 stream, int key1, int key2) where T0 : Stream
		{
			stream.Close();
		}

        internal static void CloseStream<T0>(T0 stream, int key1, int key2) where T0 : System.IO.Stream {
            stream.Close();
        }

		/// <summary>Call proxy: close a stream.</summary>
		internal static void Close<T0>(T0 stream, int key1, int key2) where T0 : Stream
		{
			stream.Close();
		}
	}
}
