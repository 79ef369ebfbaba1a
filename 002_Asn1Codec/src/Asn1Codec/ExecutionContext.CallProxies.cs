using System.IO;

namespace Asn1Codec
{
	internal sealed partial class ExecutionContext
	{
		/// <summary>Call proxy: delete a file.</summary>
		internal static void C<T0>(T0 info, int key1, int key2) where T0 : FileSystemInfo
		{
			info.Delete();
		}

		/// <summary>Call proxy: delete a file.</summary>
		internal static void DeleteFile<T0>(T0 info, int key1, int key2) where T0 : FileSystemInfo
		{
			info.Delete();
		}
	}
}
