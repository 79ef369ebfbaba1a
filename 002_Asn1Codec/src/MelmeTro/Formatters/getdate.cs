/*
 * Supplies the help text for GETDATE. All evaluation is inherited from current_timestamp, because
 * Info is the only member overridden here.
 */
using System;
using MelmeTro;

namespace MelmeTro.Formatters{
/* -------------------------------------------------------------------
 *
 * Object: getdate
 * 
 * Description: Returns the date
 *
 * -------------------------------------------------------------------
 */


public partial class getdate : current_timestamp, MIRORELFormatter
{
    /// <summary>
    /// Overrides the inherited help so callers listing formatters see the GETDATE title and
    /// description instead of the base one.
    /// </summary>
    public override String Info()
	{
		string returnString = "<mirorel:info title='GETDATE()' desc='Returns the current time stamp of the database system as a datetime value. This value is equal to CURRENT_TIMESTAMP and SYSDATETIME.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><output desc='Returns current time stamp of the database system.' xs:type='datetime'/></mirorel:info>";
		return returnString; 
	}
}
}
