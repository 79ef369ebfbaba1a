/*
 * Implements SYSUTCDATETIME: it rejects any arguments and returns the current UTC time as text.
 * GetHelpXml is virtual, so GetUtcDateFunction2 can inherit Evaluate and replace only the help.
 */
using System;
namespace SqlFunctions
{
	internal class SysUtcDateTimeFunction2 : FunctionBase, RssFormatterBase
	{
		public virtual string GetHelpXml()
		{
			string text = "<mirorel:info title='SYSUTCDATETIME()' desc='Returns the current system date and time as a UTC datetime value. It is equal to GETUTCDATE.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><output desc='The current system date formatted as specified.' xs:type='datetime'/></mirorel:info>";
			return text;
		}
		public override string Evaluate(string[] args)
		{
			bool flag = args.Length != 0;
			if (flag)
			{
				throw ErrorMessages2.CreateException(Utilities.GetTypeName(this), "No parameters are accepted.", new object[0]);
			}
			// DateTime.ToString() with no format uses the current culture's general pattern, so
			// the text varies by culture.
			string result = DateTime.UtcNow.ToString();
			return result;
		}
	}
}
