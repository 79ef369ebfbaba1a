using System.IO;

namespace Ciphers
{
	/// <summary>
	/// A stream that reads from a byte array.
	/// </summary>
	internal sealed partial class ByteArrayReadStream : StreamWrapper
	{
		public ByteArrayReadStream(byte[] data) : base(new MemoryStream(data, false))
		{
		}

		public ByteArrayReadStream(byte[] data, int offset, int count) : base(new MemoryStream(data, offset, count, false))
		{
		}

	}
}
