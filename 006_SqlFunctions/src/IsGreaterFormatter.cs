using System;

namespace SqlFunctions
{
	// <summary>
	// Returns true if attr value is greater than param value, false otherwise.
	// @param The numeric value to compare with the attribute value.
	// @param The optional value returned if the attribute value is greater than the parameter value.
	// @param The optional value returned if the attribute value is not greater than the parameter value.
	// @returns The string true/false or ifgreater/ifnotgreater as described.
	// </summary>
	internal class IsGreaterFormatter : FormatterBase, RssFormatterBase {
		public string Info() { return "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "(value[, ifgreater][, ifnotgreater])]' desc='Returns true (or ifgreater) if the attribute value is greater than the parameter value, false (or ifnotgreater) otherwise.'>" +
				"<ns prefix=Math             name=http://www.formatters.example/formatters/math />" +
				"<input name='value' desc='The numeric value to compare with the attribute value.' required='true' />" +
				"<input name='ifgreater'    desc='The optional value returned if the attribute value is greater than the parameter value.' default='true'  />" +
				"<input name='ifnotgreater' desc='The optional value returned if the attribute value is not greater than the parameter value.' default='false' />" +
				"<output desc='The string true/false or ifgreater/ifnotgreater as described.'/>" +
				"</mirorel:info>"; }


		public override string Format(string value, string[] args) {
			// Only a missing limit is rejected. Empty args throws here before the null checks
			// further down are reached.
			if (args.Length < 1) throw new NamedException(Utilities.GetTypeName(this), "You must set one parameter.");
			// Text that does not parse counts as 0.0. For example, "abc" compared with "-1" is
			// greater and returns ifgreater.
			double number = Utilities.ParseDouble(value, 0.0);
			double limit = Utilities.ParseDouble(args[0], 0.0);

			string ifGreater = args != null && args.Length > 1 ? args[1] : "true";
			string ifNotGreater = args != null && args.Length > 2 ? args[2] : "false";

			// The comparison is strict, so equal numbers return ifnotgreater. For example, 5
			// against 5 gives false.
			return number > limit ? ifGreater : ifNotGreater;
		}
	}
}
