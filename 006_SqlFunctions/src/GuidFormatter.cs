using System;

namespace SqlFunctions
{
	// <summary>
	// @attr guid
	// @param The optional boolean value specifying whether to include slashes in the new GUID.
	// @returns The new GUID.
	// </summary>
	internal class GuidFormatter : ExtendedFormatterBase, RssFormatterBase {
		public string Info() { return "<mirorel:info title='[rss:attr | guid([printslashes])]' desc='Returns a new GUID.  If true is specified as a parameter, the slashes will be included.'>" +
				"<ns prefix=Miscellaneous    name=http://www.formatters.example/formatters/misc />" +
				"<input name='printslashes' desc='The optional boolean value specifying whether to include slashes in the new GUID.' default='False'/>" +
				"<output desc='The new GUID.'/>" +
				"</mirorel:info>"; }


		/// <summary>
		/// The attribute value is ignored. A new GUID is generated on every call.
		/// </summary>
		public override string Format(string value, string[] args) {
			bool printSlashes = false;
			if (args != null && args.Length > 0)
				printSlashes = Utilities.ParseBool(args[0], false);

			string guid = Guid.NewGuid().ToString();

			// By default the hyphens are removed, giving 32 hex digits. A true argument keeps the
			// 36-character hyphenated form.
			if (!printSlashes)
				guid = guid.Replace("-", "");

			return guid;
		}
	}
}
