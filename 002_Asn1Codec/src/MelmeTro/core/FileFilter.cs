/*
 * Accepts a directory entry only when it is a file and PatternUtil matches its name against the
 * pattern, which defaults to "*".
 */
namespace MelmeTro.Core
{
	internal sealed class FileFilter : IFileFilter
	{
		private string pattern = "*";

		public FileFilter()
		{
		}

		public FileFilter(string pattern)
		{
			this.pattern = pattern;
		}

		public bool Accept(FileItem directory, string name)
		{
			FileItem file = new FileItem(directory.GetPath(), name);

			return file.IsFile() && PatternUtil.Matches(name, pattern);
		}
	}
}
