using System.IO;

namespace Ciphers
{
	/// <summary>
	/// A stream that reads a file.
	/// </summary>
	internal sealed class ByteStreamReader : StreamWrapper
	{
		public ByteStreamReader(string path) : base(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
		{
			Path = path;
		}
	}
}
