using System.IO;

namespace Asn1Codec
{
	internal partial class SourceReadStream
	{
		/// <summary>Call proxy: the folder holding a path.</summary>
		internal static DirectoryInfo GetParentDirectory<T0>(T0 path, int key1, int key2) where T0 : class
		{
			return Directory.GetParent((string)(object)path);
		}

		/// <summary>Call proxy: whether a text is null or empty.</summary>
		internal static bool IsEmptyPath<T0>(T0 text, int key1, int key2) where T0 : class
		{
			return string.IsNullOrEmpty((string)(object)text);
		}
	}
}
