/*
 * Formats one value with one format string. It tries reading the value as a date first and as a
 * decimal second, and returns the value unchanged when neither works.
 */
using System;
using System.Data.Common;
using System.Globalization;

using MelmeTro;

using Asn1Codec;

namespace MelmeTro.Formatters {
  public class format : function, MIRORELFormatter {
    public string Info() {
        string info = "<mirorel:info title='FORMAT(value, format)' desc='Returns the value formatted with the specified format.'>" +
          "<ns prefix=SqlString         name=http://www.melmetro.com/formatters/string />" +
          "<input name='value' desc='The string to format.' req='true' />" +
          "<input name='format' desc='The string specifying the syntax of the date format.' req='true'/>" +
          "<output desc='The formatted string.'/>" +
          "</mirorel:info>";
      return info;
    }
    
    public override string Format(string[] param) {
      if (param == null || param.Length != 2)
        throw MessageFactory.CreateException(StringUtil.ID(this), "Two parameters are required.");

      string value = param[0];
      string format = param[1];
      
      string result = null;
      // Any exception from FlexDate.TryParse or FormatWith sends control to the numeric branch.
      try {
		FlexDate dt = FlexDate.TryParse(value);
		result = dt.FormatWith(format);
	  } catch (Exception e) {
	    decimal num;
		// A new NumberFormatInfo carries culture-independent symbols, so "1,234.50" parses the
		// same under any thread culture. NumberStyles.Any also allows currency symbols, exponents
		// and parentheses.
		if (decimal.TryParse(value, 
                                       NumberStyles.Any, new NumberFormatInfo(),
                                       out num)) {
			result = num.ToString(format);
        } else {
          // Text that is neither a date nor a decimal is returned as given, with the format not
          // applied.
          result = value;
        }  
      }
	
	    return result;
    }
  }
}
