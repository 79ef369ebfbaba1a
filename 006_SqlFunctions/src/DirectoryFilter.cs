using System;

namespace SqlFunctions
{

/// <summary>
/// Matches only subdirectories whose name matches the wildcard, compared without case.
/// </summary>
internal sealed class DirectoryFilter : IEntryFilter
{
	private String wildcard = "*";

	public DirectoryFilter()
	{
	}

	public DirectoryFilter(String wildcard)
	{
		this.wildcard = wildcard;
	}

	/// <summary>
	/// The entry name is resolved against the directory being listed.
	/// </summary>
	public bool Matches(FileHandle f, String fname)
	{
		FileHandle g = new FileHandle(f.GetPath(), fname);
		bool ext = g.IsDirectory() && WildcardMatcher.Match(fname, wildcard, true);

		return ext;
	}
}
}
