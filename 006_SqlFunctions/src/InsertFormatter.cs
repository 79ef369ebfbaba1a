using System;

namespace SqlFunctions
{
	// <summary> Inserts the specified string at the specified index. </summary>
	internal class InsertFormatter : FormatterBase, RssFormatterBase {
		public string Info() { return "<mirorel:info title='[rss:attr | insert(integer_index, string)]' desc='Inserts the specified string at the specified index.'>" +
				"<ns prefix=String         name=http://www.formatters.example/formatters/string />" +
				"<input name='index' desc='The zero-based index of the position in the original value where the new string should be inserted.' required='true' />" +
				"<input name='string' desc='The string to insert into the original value.' required='true' />" +
				"<output desc='The updated string.'/>" +
				"</mirorel:info>"; }

		public override string Format(string value, string[] args)	{
			// Both the index and the text are required.
			if (args.Length < 2) throw new NamedException(Utilities.GetTypeName(this), "Not enough arguments.");
			// get the integer index.
			int index = Utilities.ParseInt(args[0], 0);
			// confine to limits.
			index = Math.Max(index, 0);
			// The index is clamped to the range from 0 to the length. For example, with "abc",
			// index -4 inserts at the start and index 10 appends.
			index = Math.Min(index, value.Length);
			// new string.
			string insertion = args[1];
			// construct the string.
			string result = value.Substring(0, index) + insertion + value.Substring(index);
			// ...and return it.
			return result;
		}
	}
}
