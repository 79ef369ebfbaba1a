using System;

namespace SqlFunctions
{
	// <summary>
	// Returns true (or the set string for a true value) if the attr value is equal to the parameter value. Returns false (or the set string for a false value) otherwise.
	// @attr isequal
	// @param The numeric value to compare with the attribute value.
	// @param The optional value returned if the attribute value is equal to the parameter value.
	// @param The optional value returned if the attribute value is not equal to the parameter value.
	// @returns The string true/false or ifequal/ifnotequal as described.
	// </summary>
	internal class IsEqualFormatter : FormatterBase, RssFormatterBase {
		public string Info() { return "<mirorel:info title='[rss:attr | isequal(value[, ifequal][, ifnotequal])]' desc='Returns true (or ifequal) if the attribute value is equal to the parameter value, false (or ifnotequal) otherwise.'>" +
				"<ns prefix=Math             name=http://www.formatters.example/formatters/math />" +
				"<input name='value' desc='The numeric value to compare with the attribute value.' required='true' />" +
				"<input name='ifequal'    desc='The optional value returned if the attribute value is equal to the parameter value.' default='true'  />" +
				"<input name='ifnotequal' desc='The optional value returned if the attribute value is not equal to the parameter value.' default='false' />" +
				"<output desc='The string true/false or ifequal/ifnotequal as described.'/>" +
				"</mirorel:info>"; }

		public override string Format(string value, string[] args) {
			if(args.Length < 1) throw new NamedException(Utilities.GetTypeName(this), "You must set one parameter.");


			// Both sides are compared as doubles, and text that does not parse becomes 0.0. For
			// example, "abc" equals "0" and returns ifequal.
			double number = Utilities.ParseDouble(value, 0.0);
			double other = Utilities.ParseDouble(args[0], 0.0);

			string ifEqual = args != null && args.Length > 1 ? args[1] : "true";
			string ifNotEqual = args != null && args.Length > 2 ? args[2] : "false";

			// The comparison is exact floating-point equality, but "1.0" and "1" are equal once
			// parsed.
			return number == other ? ifEqual : ifNotEqual;
		}
	}
}
