/*
 * Expands a leading %APPDATA% or %PROGRAMFILES% prefix, matched without regard to case, into the
 * matching special folder followed by L.T and the rest of the path. The mapping list is built
 * lazily under a lock. Any path that is not expanded is returned unchanged.
 */
using System;

namespace kwo170n
{
	internal partial class PathExpander
	{
		public static string ExpandPath(string path)
		{
			if (StringTools.jd(path))
			{
				return path;
			}
			lock (PathExpander.syncRoot)
			{
				// The list is built once, by the first caller, and is shared by all later calls.
				if (PathExpander.T == null)
				{
					PathExpander.T = new ng<FolderMapping>();
					PathExpander.T.Add(new FolderMapping("%APPDATA%", Environment.SpecialFolder.ApplicationData));
					PathExpander.T.Add(new FolderMapping("%PROGRAMFILES%", Environment.SpecialFolder.ProgramFiles));
				}
			}
			string text = path.ToUpperInvariant();
			using (nS<FolderMapping> enumerator = PathExpander.T.x())
			{
				while (enumerator.MoveNext())
				{
					FolderMapping mapping = enumerator.i;
					if (!text.StartsWith(mapping.Pattern, StringComparison.Ordinal))
					{
						continue;
					}
					string text2 = path.Substring(mapping.Pattern.Length);
					if (text2.Length > 0)
					{
						// Text directly after the pattern must be a separator. For example,
						// "%APPDATA%X" ends the whole search and the path comes back unchanged.
						if (text2[0] != '/' && text2[0] != '\\')
						{
							break;
						}
						text2 = text2.Substring(1);
					}
					string folderPath = Environment.GetFolderPath(mapping.Folder);
					if (StringTools.jd(folderPath))
					{
						break;
					}
					// Example: "%appdata%\a.txt" gives the remainder "a.txt", and the result is
					// the ApplicationData folder without its trailing separator, then L.T, then
					// "a.txt".
					return PathExpander.TrimTrailingSeparator(folderPath) + L.T + text2;
				}
			}
			return path;
		}

		private static string TrimTrailingSeparator(string s)
		{
			if (s.EndsWith("/") || s.EndsWith("\\"))
			{
				s = s.Substring(0, s.Length - 1);
			}
			return s;
		}

		private static object syncRoot = new object();
	}
}
