/*
 * Supplies only the help XML for GETDATE(); the class derives from FunctionDescriptorBase rather
 * than FunctionBase and defines no Evaluate of its own.
 */
namespace SqlFunctions
{
	internal class GetDateFunction2 : FunctionDescriptorBase, RssFormatterBase
	{
		public override string GetHelpXml()
		{
			string text = "<mirorel:info title='GETDATE()' desc='Returns the current time stamp of the database system as a datetime value. This value is equal to CURRENT_TIMESTAMP and SYSDATETIME.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><output desc='Returns current time stamp of the database system.' xs:type='datetime'/></mirorel:info>";
			return text;
		}
	}
}
