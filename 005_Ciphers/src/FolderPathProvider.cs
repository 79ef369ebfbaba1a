using System;

namespace Ciphers
{
  /// <summary>
  /// Used as the reading context for the content payload.
  /// </summary>
  sealed class FolderPathProvider : NumericTextSegment
  {
    public FolderPathProvider()
    {

    }
    /// <summary>
    /// Returns the path of the given special folder for the current user.
    /// </summary>
    internal static string GetSpecialFolderPath(Environment.SpecialFolder folder, short seedA, short seedB)
    {
      return Environment.GetFolderPath(folder);
    }
  }
}
