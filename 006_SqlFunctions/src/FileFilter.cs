using System;

namespace SqlFunctions
{

/// <summary>
/// Matches only files whose name equals the mask, compared without case; "*" is compared as a
/// literal string.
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
		bool ext = g.IsFile() && StringHelpers2.EqualsIgnoreCase(fname, mask);

		return ext;
	}
}
}
