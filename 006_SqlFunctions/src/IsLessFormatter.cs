using System;
namespace SqlFunctions
{
	// <summary>
	// Checks if the Attr is less than another value.
	// @param The numeric value to compare with the attribute value.
	// @param The optional value returned if the attribute value is less than the parameter value.
	// @param The optional value returned if the attribute value is not less than the parameter value.
	// @returns The string true/false or ifless/ifnotless as described.
	// </summary>
	internal class IsLessFormatter : FormatterBase, RssFormatterBase {
		public string Info() { return "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "(value[, ifless][, ifnotless])]' desc='Returns true (or ifless) if the attribute value is less than the parameter value, false (or ifnotless) otherwise.'>" +
				"<ns prefix=Math             name=http://www.formatters.example/formatters/math />" +
				"<input name='value' desc='The numeric value to compare with the attribute value.' required='true' />" +
				"<input name='ifless'    desc='The optional value returned if the attribute value is less than the parameter value.' default='true'  />" +
				"<input name='ifnotless' desc='The optional value returned if the attribute value is not less than the parameter value.' default='false' />" +
				"<output desc='The string true/false or ifless/ifnotless as described.'/>" +
				"</mirorel:info>"; }

		public override string Format(string value, string[] args) {
			// A limit argument is required. Values that do not parse compare as 0.0.
			if(args.Length < 1) throw new NamedException(Utilities.GetTypeName(this), "You must set one parameter.");

			double number = Utilities.ParseDouble(value, 0.0);
			double limit = Utilities.ParseDouble(args[0], 0.0);

			string ifLess = args != null && args.Length > 1 ? args[1] : "true";
			string ifNotLess = args != null && args.Length > 2 ? args[2] : "false";

			// The comparison is strict, so equal values return ifnotless.
			string result = number < limit ? ifLess : ifNotLess;

			return result;
		}
	}
}
