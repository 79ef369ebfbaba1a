using System.IO;

namespace Asn1Codec
{
	internal sealed partial class ObjectIdentifiers2
	{
		/// <summary>Call proxy: move (rename) a file to a path, as FileNode.TryCopyTo's callers use it (the mail
		/// queue's renames).</summary>
		internal static FileInfo i<T0, T1>(T1 info, T0 target, int key1, int key2) where T0 : class where T1 : FileSystemInfo
		{
			((FileInfo)(object)info).MoveTo((string)(object)target);
			return (FileInfo)(object)info;
		}

		/// <summary>Call proxy: move (rename) a file to a path, as its callers use it (the file service's move, the
		/// mail queue's renames).</summary>
		internal static FileInfo CopyFile<T0, T1>(T1 info, T0 target, int key1, int key2) where T0 : class where T1 : FileSystemInfo
		{
			((FileInfo)(object)info).MoveTo((string)(object)target);
			return (FileInfo)(object)info;
		}
	}
}
