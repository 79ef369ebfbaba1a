/*
 * Pairs a prefix pattern with a special folder; PathExpander compares uppercased paths against the
 * pattern ordinally.
 */
using System;

namespace kwo170n
{
	internal sealed class FolderMapping
	{
		public FolderMapping(string matchPattern, Environment.SpecialFolder specialFolder)
		{
			this.Pattern = matchPattern;
			this.Folder = specialFolder;
		}

		public readonly string Pattern;

		public readonly Environment.SpecialFolder Folder;
	}
}
