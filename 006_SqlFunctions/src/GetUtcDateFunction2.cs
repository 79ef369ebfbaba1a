/*
 * Reuses SysUtcDateTimeFunction2 for evaluation, so GETUTCDATE() takes no arguments and returns
 * DateTime.UtcNow as text; only the help XML is replaced.
 */
namespace SqlFunctions
{
	internal class GetUtcDateFunction2 : SysUtcDateTimeFunction2, RssFormatterBase
	{
		public override string GetHelpXml()
		{
			string text = "<mirorel:info title='GETUTCDATE()' desc='Returns the current time stamp of the database system formatted as a UTC datetime value. This value is equal to SYSUTCDATETIME.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><output desc='The current time stamp of the database system formatted as a UTC datetime value.' xs:type='datetime'/></mirorel:info>";
			return text;
		}
	}
}
