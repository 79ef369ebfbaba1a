namespace Ciphers
{
	/// <summary>
	/// Call helpers for the current thread, directory creation and the parts of a URI.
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

		/// <summary>The host (keys 588, 623) or the authority (keys 30, 59) of a URI, as UriWrapper asks.</summary>
		internal static string GetUriPart<T0>(T0 uri, int key1, int key2) where T0 : System.Uri
		{
			switch (key1 ^ key2)
			{
				case 35:
					return uri.Host;
				case 37:
					return uri.Authority;
				default:
					return null;
			}
		}
	}
}
