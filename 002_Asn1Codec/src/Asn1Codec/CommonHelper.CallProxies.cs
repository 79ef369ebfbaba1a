using System;
using System.IO;

namespace Asn1Codec
{
	internal sealed partial class CommonHelper
	{
		/// <summary>Call proxy: the creation time of a file or folder.</summary>
		internal static DateTime ReadCreationTime<T0>(T0 info, int key1, int key2) where T0 : FileSystemInfo
		{
			return info.CreationTime;
		}
	}
}
