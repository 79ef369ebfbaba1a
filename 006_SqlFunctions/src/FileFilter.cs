using System;

namespace SqlFunctions
{

/// <summary>
/// Matches only files whose name matches the mask pattern, compared without case.
/// </summary>
internal sealed class FileFilter : IEntryFilter
{
	private String mask = "*";

	public FileFilter()
	{
	}

	public FileFilter(String mask)
	{
		this.mask = mask;
	}

	public bool Matches(FileHandle f, String fname)
	{
		FileHandle g = new FileHandle(f.GetPath(), fname);
		bool ext = g.IsFile() && WildcardMatcher.Match(fname, mask, true);

		return ext;
	}
}
}
