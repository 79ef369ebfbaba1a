using System;
using MelmeTro;

namespace MelmeTro.Formatters{
/* -------------------------------------------------------------------
 *
 * Object: getutcdate
 * 
 * Description: Returns the current database system timestamp as a datetime value without the database time zone offset. 
 *
 * -------------------------------------------------------------------
 */


public class getutcdate : sysutcdatetime, MIRORELFormatter
{
    /// <summary>
    /// Only the description differs from sysutcdatetime, so GETUTCDATE and SYSUTCDATETIME always
    /// return the same value.
    /// </summary>
    public override String Info()
	{
		string returnString = "<mirorel:info title='GETUTCDATE()' desc='Returns the current time stamp of the database system formatted as a UTC datetime value. This value is equal to SYSUTCDATETIME.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><output desc='The current time stamp of the database system formatted as a UTC datetime value.' xs:type='datetime'/></mirorel:info>";
		return returnString; 
	}
	
}
}
