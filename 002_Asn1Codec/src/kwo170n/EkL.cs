using System.Data.Common;

namespace kwo170n
{
	/// <summary>
	/// GETDATE() returns a datetime value containing the current time stamp of the database system. This value is equal to CURRENT_TIMESTAMP and SYSDATETIME.
	/// </summary>
	public class EkL : CurrentTimestampTemplateFunction, iw
	{
		public override string Iq()
		{
			object f79517 = @"<mirorel:info title='GETDATE()' desc='Returns the current time stamp of the database system as a datetime value. This value is equal to CURRENT_TIMESTAMP and SYSDATETIME.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><output desc='Returns current time stamp of the database system.' xs:type='datetime'/></mirorel:info>";

			return f79517 as string;
		}
	}
}
