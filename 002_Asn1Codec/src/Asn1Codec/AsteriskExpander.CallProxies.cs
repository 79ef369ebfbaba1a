using System.IO;

namespace Asn1Codec
{
	public sealed partial class AsteriskExpander
	{
		/// <summary>Call proxy: the length of a file.</summary>
		internal static long I<T0>(T0 info, int key1, int key2) where T0 : FileSystemInfo
		{
			return ((FileInfo)(object)info).Length;
		}

		/// <summary>Call proxy: the length of a file.</summary>
		internal static long GetLength<T0>(T0 info, int key1, int key2) where T0 : FileSystemInfo
		{
			return ((FileInfo)(object)info).Length;
		}
	}
}
