using System.IO;

namespace Ciphers
{
	/// <summary>
	/// A stream that reads from a byte array.
	/// </summary>
	internal sealed class YQI : StreamWrapper
	{
		public YQI(byte[] data) : base(new MemoryStream(data, false))
		{
		}

		public YQI(byte[] data, int offset, int count) : base(new MemoryStream(data, offset, count, false))
		{
		}

		internal static void W<T0, T1>(T0 source, T1 destination, bool overwrite, int key1, int key2) where T0 : class where T1 : class
		{
			File.Copy((string)(object)source, (string)(object)destination, overwrite);
		}
	}
}
