using System.IO;

namespace nsoftware.core
{
	internal sealed partial class CHTTPContextWrapper
	{
		/// <summary>Call proxy: delete a file.</summary>
		internal static void DeleteFile<T0>(T0 path, int key1, int key2) where T0 : class
		{
			File.Delete((string)(object)path);
		}
	}
}
