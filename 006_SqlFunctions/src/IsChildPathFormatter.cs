using System;

namespace SqlFunctions
{
	// <summary>
	// Checks whether the value param is a child path of the Attr path.
	// @param The path to compare with the path represented by the attribute value.
	// @param The optional value returned if the parameter value is a child of the path represented by the attribute value.
	// @param The optional value returned if the parameter value is not a child of the path represented by the attribute value.
	// @returns The string true/false or ifchild/ifnotchild as described.
	// </summary>
	internal class IsChildPathFormatter : FormatterBase, RssFormatterBase {
		public string Info() { return "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "(path[, ifchild][, ifnotchild])]' desc='Returns true (or ifchild) if the parameter value is a child of the path represented by the attribute value, false (or ifnotchild) otherwise.'>" +
				"<ns prefix='Path'           name='http://www.formatters.example/formatters/path' />" +
				"<input name='path' desc='The path to compare with the path represented by the attribute value.' required='true' />" +
				"<input name='ifchild'    desc='The optional value returned if the parameter value is a child of the path represented by the attribute value.' default='true'  />" +
				"<input name='ifnotchild' desc='The optional value returned if the parameter value is not a child of the path represented by the attribute value.' default='false' />" +
				"<output desc='The string true/false or ifchild/ifnotchild as described.'/>" +
				"</mirorel:info>"; }

		/// <summary>
		/// The path argument is required. The result strings are read after the comparison.
		/// </summary>
		public override string Format(string value, string[] args) {
			if(args.Length < 1) throw new NamedException(Utilities.GetTypeName(this), "You must set one parameter.");

			FileHandle parent = new FileHandle(value);
			FileHandle child = new FileHandle(args[0]);

			bool isChild = false;

			try {
				// This tests whether the full path of the argument starts with the full
				// path of the attribute value. It is a plain string prefix test, so C:\ab passes against
				// C:\a.
				isChild = child.GetFullPath().StartsWith(parent.GetFullPath());
			} catch(Exception) {
				// Any failure while resolving either path is treated as not a child.
				isChild = false;
			}

			string ifChild = args != null && args.Length > 1 ? args[1] : "true";
			string ifNotChild = args != null && args.Length > 2 ? args[2] : "false";

			string result = isChild ? ifChild : ifNotChild;

			return result;
		}
	}
}
