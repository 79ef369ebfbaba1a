using System.IO;

namespace SqlFunctions
{
	// <summary>
	// Returns the absolute path for the specified path string.
	// @returns The fully qualified location path.
	// </summary>
	internal class AbsolutePathFormatter : FormatterBase, RssFormatterBase {
		public string Info() { return "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "()]' desc='Returns the absolute path for the specified path string.'>" +
				"<ns prefix='Path'           name='http://www.formatters.example/formatters/path' />" +
				"<output desc='The fully qualified location path.'/>" +
				"</mirorel:info>"; }

		public override string Format(string value, string[] args) {
			// Empty or null input gives an empty string. Otherwise the folder tokens are expanded
			// before the path is made absolute.
			return Utilities.IsNullOrEmpty(value) ? "" : Utilities.GetFullPathSafe(FolderPathExpander.ExpandPath(value));
		}
	}
}
