using System;
using System.IO;

namespace Asn1Codec
{
	internal static partial class LastWriteTimeCalls
	{
		/// <summary>Call proxy: set the last write time of a file.</summary>
		internal static void M<T0>(T0 info, DateTime time, int key1, int key2) where T0 : FileSystemInfo
		{
			info.LastWriteTime = time;
		}
	}
}
