using System.IO;

namespace Ciphers {
	internal sealed partial class ByteBufferStream {
		internal static byte[] ToByteArray<TStream>(TStream stream, int key, short check) where TStream: MemoryStream {
			return stream.ToArray();
		}
	}
}
