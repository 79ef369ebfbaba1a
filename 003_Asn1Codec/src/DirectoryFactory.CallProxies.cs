using System.IO;

namespace Asn1Codec
{
	internal partial class DirectoryFactory
	{
		/// <summary>Call proxy: the parent folder.</summary>
		internal static DirectoryInfo v<T0>(T0 directory, int key1, int key2) where T0 : FileSystemInfo
		{
			return ((DirectoryInfo)(FileSystemInfo)directory).Parent;
		}
	}
}
