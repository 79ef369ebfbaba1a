/*
 * Describes the SYSDATETIME function by returning a fixed XML info string; no timestamp is
 * computed here.
 */
namespace SqlFunctions {
	/// <summary>
	/// Returns the current timestamp as a datetime value.
	/// </summary>
	internal class SysDateTimeFunction2 : FunctionDescriptorBase, RssFormatterBase {
		
		public override string GetDescription() {
			// The markup declares no input elements, only an output of type datetime.
			string info = "<mirorel:info title=\'SYSDATETIME()\' desc=\'Returns the current time stamp as a datetime value of the database" +
				" system. It is equal to GETDATE and CURRENT_TIMESTAMP.\'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string />" +
				"<output desc=\'Returns the current time stamp of the database system.\' xs:type=\'datetime\'/></mirorel:info>";
			return info;
		}
	}
}
