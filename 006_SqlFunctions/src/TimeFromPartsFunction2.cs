namespace SqlFunctions {
	
	using System;
	
	
	/// <summary>
	/// Returns a time value with the specified time and precision.
	/// </summary>
	/// <remarks>This expression is useful for creating a time value from its constituent parts.</remarks>
	internal class TimeFromPartsFunction2 : FunctionBase, RssFormatterBase {
		
		public string Info() {
			string info = "<mirorel:info title=\'TIMEFROMPARTS(integer_hour, integer_minute, integer_seconds, integer_f" +
				"ractions, integer_precision)\' desc=\'Returns the time value for the specified time an" +
				"d with the specified precision.\'><ns prefix=SqlDate         name=http://www.fo" +
				"rmatters.example/formatters/string /><input name=\'hour\' desc=\'The integer expression specifying the" +
				" hour.\' req=\'true\'/><input name=\'minute\' desc=\'The integer expression specifying the minu" +
				"te.\' req=\'true\'/><input name=\'seconds\' desc=\'The integer expression specifying the seconds.\'" +
				" req=\'true\'/><input name=\'fractions\' desc=\'The integer expression specifying the fractions" +
				" of the second.\' req=\'true\'/><input name=\'precision \' desc=\'The integer expression specif" +
				"ying the precision of the fraction.\' req=\'true\'/><output desc=\'The datetime value for th" +
				"e specified time and with the specified precision.\' xs:type=\'datetime\'/></mirorel:info>";
			return info;
		}
		
		public override string Evaluate(string[] args) {
			// Check that we have the right number of parameters
			//
			bool valid = (args.Length == 5);
			if (!valid) {
				throw ErrorMessages2.CreateException(Utilities.GetTypeName(this), "You must set five parameters.", new object[0]);
			}
			// Try to parse the hour
			//
			int hour;
			// Each part gets its own parse so the error names the argument that failed; any parse
			// exception, including overflow, is reported the same way.
			try {
				hour = Int32.Parse(args[0]);
			}
			catch (Exception exp) {
				throw ErrorMessages2.CreateException(Utilities.GetTypeName(this), "Hour is not a valid value.", new object[0]);
			}
			// Try to parse the minutes
			//
			int minute;
			try {
				minute = Int32.Parse(args[1]);
			}
			catch (Exception exp) {
				throw ErrorMessages2.CreateException(Utilities.GetTypeName(this), "Minutes is not a valid value.", new object[0]);
			}
			// Try to parse the seconds
			//
			int seconds;
			try {
				seconds = Int32.Parse(args[2]);
			}
			catch (Exception exp) {
				throw ErrorMessages2.CreateException(Utilities.GetTypeName(this), "Seconds is not a valid value.", new object[0]);
			}
			// Try to parse the fraction
			//
			int fraction;
			try {
				fraction = Int32.Parse(args[3]);
			}
			catch (Exception exp) {
				throw ErrorMessages2.CreateException(Utilities.GetTypeName(this), "Fraction is not valid.", new object[0]);
			}
			// Try to parse the precision
			//
			int precision;
			try {
				precision = Int32.Parse(args[4]);
			}
			catch (Exception exp) {
				throw ErrorMessages2.CreateException(Utilities.GetTypeName(this), "Precision parameter is not valid.", new object[0]);
			}
			// Check that the parameter are is in the valid range
			//
			valid = ((hour >= 0) 
						&& (hour <= 23));
			if (!valid) {
				throw new NamedException(Utilities.GetTypeName(this), "Value of hour does not fall into the valid range.");
			}
			// Check that the parameter are is in the valid range
			//
			valid = ((minute >= 0) 
						&& (minute <= 59));
			if (!valid) {
				throw new NamedException(Utilities.GetTypeName(this), "Value of minute does not fall into the valid range.");
			}
			// Check that the parameter are is in the valid range
			//
			valid = ((seconds >= 0) 
						&& (seconds <= 59));
			if (!valid) {
				throw new NamedException(Utilities.GetTypeName(this), "Value of seconds does not fall into the valid range.");
			}
			// Check that the parameter are is in the valid range
			//
			valid = ((precision >= 0) 
						&& (precision <= 7));
			if (!valid) {
				throw new NamedException(Utilities.GetTypeName(this), "Value of precision does not fall into the valid range.");
			}
			// Build our time string
			//
			string time = hour + ":" + minute + ":" + seconds;
			// Check if the fraction is too large for the precision
			//
			string fractionText = Convert.ToString(fraction);
			// The fraction is padded on the left or cut to exactly precision digits, e.g. fraction 5
			// with precision 3 becomes "005", and 12345 with precision 2 becomes "12".
			if (precision >= fractionText.Length) {
				for (int i = precision - fractionText.Length; i > 0; i--) {
					fractionText = "0" + fractionText;
				}
			}
			else {
				// Precision zero drops the fraction entirely, so no trailing dot is appended
				// below.
				if (precision <= 0) {
					fractionText = "";
				}
				else {
					fractionText = fractionText.Substring(0, precision);
				}
			}
			// Append the fraction
			//
			if (fractionText.Length > 0) {
				time = time + "." + fractionText;
			}
			string result = time;
			return result;
		}
	}
}
