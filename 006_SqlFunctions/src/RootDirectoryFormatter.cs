using System.IO;

namespace SqlFunctions
{
	// <summary>
	// Returns the root directory for the specified path string.
	// @returns The root directory path.
	// </summary>
	internal class RootDirectoryFormatter : FormatterBase, RssFormatterBase {
		public string Info() { return "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "()]' desc='Returns the root directory for the specified path string.'>" +
				"<ns prefix='Path'           name='http://www.formatters.example/formatters/path' />" +
				"<output desc='The root directory path.'/>" +
				"</mirorel:info>"; }

		public override string Format(string value, string[] args) {
			// Empty or null input gives an empty string instead of passing it on to GetPathRoot.
			return Utilities.IsNullOrEmpty(value) ? "" : Utilities.GetPathRoot(value);
		}
	}
}
