using System;

namespace Ciphers
{
	sealed partial class FolderPathProvider
	{
    /// <summary>
    /// Returns the path of the given special folder for the current user.
    /// </summary>
    internal static string GetSpecialFolderPath(Environment.SpecialFolder folder, short seedA, short seedB)
    {
      return Environment.GetFolderPath(folder);
    }
	}
}
