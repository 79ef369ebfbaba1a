/*
 * Implements the TRIM function by passing its single argument to a TrimFormatter shared by all
 * instances, with an empty option list; Info returns the XML metadata.
 */
namespace SqlFunctions {
	
	
	/// <summary>
	/// Returns a string expression with leading and trailing blanks removed.
	/// </summary>
	internal class TrimFunction2 : FunctionBase, RssFormatterBase {
		
		/// <summary>
		/// Static, so one formatter instance serves every TrimFunction2 and every call.
		/// </summary>
		private static TrimFormatter formatter = new TrimFormatter();
		
		public string Info() {
			string info = "<mirorel:info title=\'TRIM(character_expression)\' desc=\'Returns the character expression w" +
				"ith leading and trailing blanks removed.\'><ns prefix=SqlString         name=" +
				"http://www.formatters.example/formatters/string /><input name=\'character_expression\' desc=\'The " +
				"character expression.\' req=\'true\'/><output desc=\'The character expression with leading " +
				"and trailing blanks removed.\'/></mirorel:info>";
			return info;
		}
		
		public override string Evaluate(string[] values) {
			// Exactly one argument is allowed; zero, two or more raise an error before the
			// formatter runs.
			bool valid = (values.Length == 1);
			if (!valid) {
				throw ErrorMessages2.CreateException(Utilities.GetTypeName(this), "You must set one parameter.", new object[0]);
			}
			string result = formatter.Format(values[0], new string[0]);
			return result;
		}
	}
}
