using System;
using System.IO;

namespace Asn1Codec
{
	public partial class SecureChannel
	{
		/// <summary>Call proxy: set the last-write time of a folder.</summary>
		internal static void SetFileTimes<T0>(T0 info, DateTime time, int key1, int key2) where T0 : FileSystemInfo
		{
			info.LastWriteTime = time;
		}
	}
}
