namespace SqlFunctions
{
	// <summary>
	// Checks whether the year represented by the Attr value is a leap year.
	// @param The optional value returned if the attribute value is a leap year.
	// @param The optional value returned if the attribute value is not a leap year.
	// @returns The true (or ifleap) if the year is leap. False (or ifnotleap) otherwise.
	// </summary>
	internal class IsLeapYearFormatter : FormatterBase, RssFormatterBase {
		public string Info() { return "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "([ifleap][, ifnotleap])]' desc='Returns true (or ifleap) if the 4-digit year represented by the attribute value is a leap year, false (or ifnotleap) otherwise.'>" +
				"<ns prefix='Date'           name=http://www.formatters.example/formatters/date />" +
				"<input name='ifleap'    desc='The optional value returned if the attribute value is a leap year.' default='true'  />" +
				"<input name='ifnotleap' desc='The optional value returned if the attribute value is not a leap year.' default='false' />" +
				"<output desc='True (or ifleap) if the year is leap. False (or ifnotleap) otherwise.' /></mirorel:info>"; }

		public override string Format(string value, string[] args) {
			string ifLeap = args != null && args.Length > 0 ? args[0] : "true";
			string ifNotLeap = args != null && args.Length > 1 ? args[1] : "false";

			if (Utilities.IsNullOrEmpty(value))
				return ifNotLeap;

			// Text that does not parse becomes year 1, which is not a leap year.
			int year = Utilities.ParseInt(value, 1);

			return DateValue.IsLeapYearChecked(year) ? ifLeap : ifNotLeap;
		}
	}
}
