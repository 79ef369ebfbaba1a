using System;

namespace SqlFunctions
{
	// <summary>
	// Returns true (or the set string for a true value) if the attribute value is between the values provided in the parameters. False (or the set string for a false value) otherwise.
	// @attr isbetween
	// @param The lower bound of the range to check.
	// @param The higher bound of the range to check.
	// @param The optional value returned if the attribute value is greater than or equal to the first parameter value and less than or equal to the second parameter value.
	// @param The optional value returned if the attribute value is less than the first parameter value or greater than the second parameter value.
	// @returns The string true/false or ifbetween/ifnotbetween as described.
	// </summary>
	internal class IsBetweenFormatter : FormatterBase, RssFormatterBase {
		public string Info() { return "<mirorel:info title='[rss:attr | isbetween(integer_lowvalue, integer_highvalue[, ifbetween][, ifnotbetween])]' desc='Returns true (or ifbetween) if the attribute value is greater than or equal to the first parameter value and less than or equal to the second parameter value, false (or ifnotbetween) otherwise.'>" +
				"<ns prefix=Math             name=http://www.formatters.example/formatters/math />" +
				"<input name='lowvalue' desc='The lower bound of the range to check.' required='true' />" +
				"<input name='highvalue' desc='The higher bound of the range to check.' required='true' />" +
				"<input name='ifbetween'    desc='The optional value returned if the attribute value is greater than or equal to the first parameter value and less than or equal to the second parameter value.' default='true'  />" +
				"<input name='ifnotbetween' desc='The optional value returned if the attribute value is less than the first parameter value or greater than the second parameter value.' default='false' />" +
				"<output desc='The string true/false or ifbetween/ifnotbetween as described.'/>" +
				"</mirorel:info>"; }

		/// <summary>
		/// Both bounds are required. The two optional return strings are read from positions 2 and
		/// 3.
		/// </summary>
		public override string Format(string value, string[] args) {
			if (args.Length < 2)
				throw new NamedException(Utilities.GetTypeName(this), "You must set two parameters.");

			// Values that do not parse become 0.0. For example, isbetween("x") with bounds -1 and
			// 1 returns ifbetween.
			double number = Utilities.ParseDouble(value, 0.0);
			double low = Utilities.ParseDouble(args[0], 0.0);
			double high = Utilities.ParseDouble(args[1], 0.0);

			string ifBetween = args != null && args.Length > 2 ? args[2] : "true";
			string ifNotBetween = args != null && args.Length > 3 ? args[3] : "false";

			// Both ends are inclusive: 5 is between 5 and 10. If low is greater than high, every
			// value returns ifnotbetween.
			return number >= low && number <= high ? ifBetween : ifNotBetween;
		}
	}
}
