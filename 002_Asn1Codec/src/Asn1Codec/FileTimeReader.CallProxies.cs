using System;
using System.IO;

namespace Asn1Codec
{
	/// <summary>Call proxy: the last-write time of a file or folder.</summary>
	internal static partial class FileTimeReader
	{
		internal static DateTime GetLastWriteTime<T0>(T0 info, int key1, int key2) where T0 : FileSystemInfo
		{
			return info.LastWriteTime;
		}
	}
}
