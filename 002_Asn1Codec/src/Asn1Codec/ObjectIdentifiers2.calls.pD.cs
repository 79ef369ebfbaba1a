using System.IO;

namespace Asn1Codec
{
	internal sealed partial class ObjectIdentifiers2
	{
		/// <summary>Call proxy: copy a file to a path.</summary>
		internal static FileInfo CopyFile<T0, T1>(T1 info, T0 target, int key1, int key2) where T0 : class where T1 : FileSystemInfo
		{
			return ((FileInfo)(object)info).CopyTo((string)(object)target);
		}
	}
}
