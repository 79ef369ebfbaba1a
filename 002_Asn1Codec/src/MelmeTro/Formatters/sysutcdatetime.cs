/*
 * Returns the current UTC date and time as text and rejects any arguments. Info is virtual so
 * derived formatters such as getutcdate can replace the help text while reusing Format.
 */
using System;
using MelmeTro;
using Asn1Codec;
namespace MelmeTro.Formatters{
/* -------------------------------------------------------------------
 *
 * Object: SYSUTCDATETIME
 * 
 * Description: Returns the current system date and time in UTC.
 *
 * -------------------------------------------------------------------
 */


public partial class sysutcdatetime : function, MIRORELFormatter
{
	

    public virtual String Info()
	{
		string returnString = "<mirorel:info title='SYSUTCDATETIME()' desc='Returns the current system date and time as a UTC datetime value. It is equal to GETUTCDATE.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><output desc='The current system date formatted as specified.' xs:type='datetime'/></mirorel:info>";
		return returnString; 
	}

    public override String Format(String[] param)
    {
		// Any parameter at all is an error, including an empty string.
		if (param.Length!=0)
		{
			throw MessageFactory.CreateException(StringUtil.FunctionName(this), "No parameters are accepted.", new object[0]);
		}
		// UtcNow.ToString() uses the current culture's default date pattern, so the output layout
		// varies with the thread culture.
		String value=DateTime.UtcNow.ToString();
		return value;
	}	
}
}
