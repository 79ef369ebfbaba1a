using System;
using System.IO;

namespace Asn1Codec
{
	/// <summary>Call proxy: set the last-write time of a file or folder.</summary>
	internal static partial class FileTimeWriter
	{
		internal static void SetLastWriteTime<T0>(T0 info, DateTime time, int key1, int key2) where T0 : FileSystemInfo
		{
			info.LastWriteTime = time;
		}
	}
}
