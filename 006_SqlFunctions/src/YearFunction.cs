/*
 * Implements the YEAR function by passing its single date argument to a static YearFormatter with
 * an empty option list and returning the formatter's text; Info supplies the XML metadata.
 */
namespace SqlFunctions {
	/// <summary>
	/// Returns an integer representing the year part of the specified date.
	/// </summary>
	internal class YearFunction : FunctionBase, RssFormatterBase {
		
		/// <summary>
		/// Shared by every instance and every call of this function.
		/// </summary>
		private static MelmeTro.Formatters.YearFormatter formatter = new MelmeTro.Formatters.YearFormatter();
		
		public string Info() {
			string info = "<mirorel:info title=\'YEAR(date)\' desc=\'Returns the integer that specifies the year of the s" +
				"pecified date.\'><ns prefix=SqlDate         name=http://www.formatters.example/form" +
				"atters/string /><input name=\'date\' desc=\'The datetime string.\' req=true/><output desc=\'T" +
				"he integer that specifies the year of the specified date.\' xs:type=\'int\'/></mirorel:inf" +
				"o>";
			return info;
		}
		
		public override string Evaluate(string[] values) {
			// Exactly one argument is required; the error is reported under the name "YEAR".
			bool valid = (values.Length == 1);
			if (!valid) {
				throw ErrorMessages2.CreateException("YEAR", "You must set one parameter.", new object[0]);
			}
			string result = formatter.Format(values[0], new string[0]);
			return result;
		}
	}
}
