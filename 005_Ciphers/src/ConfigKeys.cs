namespace Ciphers
{
	/// <summary>
	/// Call helpers for the current thread and directory creation.
	/// </summary>
	internal static class ConfigKeys
	{
		internal static System.Threading.Thread GetCurrentThread(int key1, int key2)
		{
			return System.Threading.Thread.CurrentThread;
		}

		internal static System.IO.DirectoryInfo EnsureDirectory<T0>(T0 path, int key1, int key2) where T0 : class
		{
			return System.IO.Directory.CreateDirectory((string)(object)path);
		}
	}
}
