using System.IO;

namespace Asn1Codec
{
	internal sealed partial class TripleDesCore
	{
		/// <summary>Call proxy: the full path.</summary>
		internal static string GetPathPart<T0>(T0 info, int key1, int key2) where T0 : FileSystemInfo
		{
			return info.FullName;
		}

		/// <summary>Call proxy: the character at an index.</summary>
		internal static char GetCharAt<T0>(T0 text, int index, int key1, int key2) where T0 : class
		{
			return ((string)(object)text)[index];
		}
	}
}
