using System.IO;

namespace Asn1Codec
{
	/// <summary>Call proxy: open a file stream.</summary>
	internal static partial class CharClassifier
	{
		internal static FileStream J<T0>(T0 path, FileMode mode, FileAccess access, FileShare share, int key1, int key2) where T0 : class
		{
			return new FileStream((string)(object)path, mode, access, share);
		}
	}
}
