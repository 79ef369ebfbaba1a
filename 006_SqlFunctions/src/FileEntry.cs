/*
 * Plain record of one directory listing entry, with public fields and no logic; every field starts
 * unset.
 */
using System;

namespace SqlFunctions
{

internal sealed class FileEntry
{
	public String Name;

	public String FullPath;

	public Int64 Length;

	public Int64 Size;

	public String Kind;

	public String Created;

	public String Accessed;

	public String Modified;

	public String Attributes;

	public FileEntry()
	{
	}
}
}
