using System.IO;

namespace Ciphers
{
	/// <summary>
	/// A stream that reads from a byte array.
	/// </summary>
	internal sealed partial class YQI : StreamWrapper
	{
		public YQI(byte[] data) : base(new MemoryStream(data, false))
		{
		}

		public YQI(byte[] data, int offset, int count) : base(new MemoryStream(data, offset, count, false))
		{
		}

	}
}
