using System;
using System.IO;

namespace Asn1Codec
{
	internal sealed partial class Bzip2Decoder
	{
		/// <summary>Call proxy: set the last access time of a file or folder.</summary>
		internal static void X<T0>(T0 info, DateTime time, int key1, int key2) where T0 : FileSystemInfo
		{
			info.LastAccessTime = time;
		}
	}
}
