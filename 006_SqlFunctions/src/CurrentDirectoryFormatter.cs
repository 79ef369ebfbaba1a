/*
 * Returns the process's current working directory and reads neither the attribute values nor the
 * arguments. An IOException from the lookup is rethrown as a NamedException tagged with this
 * type's name.
 */
using System.IO;

namespace SqlFunctions
{
	// <summary>
	// Returns the current working directory.
	// @attr getcwd
	// @returns The current working directory.
	// </summary>
	internal class CurrentDirectoryFormatter : RssFormatterBase {
		public string Info() { return "<mirorel:info title='[rss:attr | getcwd()]' desc='Returns the current working directory.'>" +
				"<ns prefix='Path'           name='http://www.formatters.example/formatters/path' />" +
				"<output desc='The current working directory.'/>" +
				"</mirorel:info>"; }


		/// <summary>
		/// Since neither array is read, empty or null inputs do not change the result.
		/// </summary>
		public string Format(string[] values, string[] args) {
			try {
				return Directory.GetCurrentDirectory();
			}
			catch(IOException ex) {
				throw new NamedException(Utilities.GetTypeName(this), "Could not get current directory: " + Utilities.GetMessage(ex));
			}
		}
	}
}
