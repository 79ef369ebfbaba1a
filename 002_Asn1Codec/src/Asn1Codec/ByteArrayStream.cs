using System.IO;

namespace Asn1Codec
{
	/// <summary>An input stream that reads a byte array, or a range of one.</summary>
	internal sealed class ByteArrayStream : OutputStream
	{
		public ByteArrayStream(byte[] data) : this(data, 0, data.Length)
		{
		}

		public ByteArrayStream(byte[] data, int offset, int count) : base(new MemoryStream(data, offset, count, false))
		{
		}
	}
}
