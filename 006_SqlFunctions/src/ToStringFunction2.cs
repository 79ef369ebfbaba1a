namespace SqlFunctions {
	/// <summary>
	/// Converts a value to its string representation.
	/// </summary>
	internal class ToStringFunction2 : FunctionBase, RssFormatterBase {
		
		/// <summary>
		/// Gets the info of the function.
		/// </summary>
		public string Info() {
			string info = "<mirorel:info title=\'TOSTRING(string_value1)\' desc=\'Converts the value of this instance" +
				" to its equivalent string representation.\'><ns prefix=SqlString         " +
				"name=http://www.formatters.example/formatters/string /><input name=\'string_value1\' desc=\'The string " +
				"to be converted.\' req=true/><output desc=\'The string value.\' /></mirorel:info>";
			return info;
		}
		
		public override string Evaluate(string[] values) {
			string result;
			// Null or empty input gives an empty string rather than an error, and arguments after
			// the first are ignored.
			if (((values != null) 
						&& (values.Length > 0))) {
				// The value is returned as given, with no conversion, since arguments already
				// arrive as strings.
				result = values[0];
			}
			else {
				result = "";
			}
			return result;
		}
	}
}
