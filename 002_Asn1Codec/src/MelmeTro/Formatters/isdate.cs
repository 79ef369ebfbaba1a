/*
 * Reports whether a string parses as a date, returning "1" or "0" as text. An optional second
 * parameter selects an exact FlexDate format. Parse errors never escape, because any exception
 * maps to "0".
 */
using System;
using MelmeTro;
using Asn1Codec;
namespace MelmeTro.Formatters{
/* -------------------------------------------------------------------
 *
 * Object: isdate
 * 
 * Description: Determines if the value is a valid date
 *
 * -------------------------------------------------------------------
 */

public partial class isdate : function, MIRORELFormatter
{
	public String Info()
	{
		string returnString = "<mirorel:info title='ISDATE(date, [date_format])' desc='Returns 1 if the value is a valid date, time, or datetime value; otherwise, 0.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='date' desc='The datetime string.' req='true'/><input name='date_format' desc='The optional datetime format.' /><output desc='Returns 1 if the value is a valid date. Otherwise, 0.' xs:type='int'/></mirorel:info>";
		return returnString; 
	}

	public override String Format(string[] param)
	{
		if (param.Length < 1)
		{
			throw MessageFactory.CreateException(StringUtil.FunctionName(this), "At least one parameter is required.", new object[0]);
		}

		// One or two parameters are accepted; anything beyond two is rejected.
		if (param.Length > 2)
		{
			throw MessageFactory.CreateException(StringUtil.FunctionName(this), "You must set two parameters.", new object[0]);
		}
		
		String dateStr = param[0];
		String format = "";

		if (param.Length>1)
			format = param[1];
			

		String isdate;

		// Null or empty input is answered with "0" without attempting a parse.
		if (dateStr == null || dateStr.Length <= 0) 
		{ 
			isdate = "0";
		} else 
		{
			// Preset to "0" so that a parse call that throws leaves the negative answer in place.
			isdate = "0";
			try 
			{
				//If format isn't missing, use it, otherwise just let there be a default.
				if (format != null && format.Length > 0) {
					// With a format, the string must match it exactly. For example, "2020-13-01"
					// with "yyyy-MM-dd" throws and yields "0".
					FlexDate.ParseExact(dateStr, format);
				} else {
					FlexDate.TryParse(dateStr);
				}
				// Reached only when the chosen parse call returned without throwing.
				isdate = "1";
			} catch (Exception) 
			{
				isdate = "0";
			}
		} 

		return isdate;
		
	}

}
}
