/*
 * Implements ISDATE. It returns "1" when the first argument parses as a date, using ParseExact
 * when the optional format is given and the general parser when it is not, and "0" otherwise. A
 * null or empty date returns "0" without any parsing.
 */
using System;
namespace SqlFunctions
{
	internal class IsDateFunction2 : FunctionBase, RssFormatterBase
	{
		public string Info()
		{
			string text = "<mirorel:info title='ISDATE(date, [date_format])' desc='Returns 1 if the value is a valid date, time, or datetime value; otherwise, 0.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='date' desc='The datetime string.' req='true'/><input name='date_format' desc='The optional datetime format.' /><output desc='Returns 1 if the value is a valid date. Otherwise, 0.' xs:type='int'/></mirorel:info>";
			return text;
		}
		public override string Evaluate(string[] args)
		{
			bool flag = args.Length >= 1;
			if (!flag)
			{
				throw ErrorMessages2.CreateException(Utilities.GetTypeName(this), "At least one parameter is required.", new object[0]);
			}
			// More than two arguments throws, and zero arguments throws above, so only one or two
			// are accepted.
			flag = (args.Length > 2);
			if (flag)
			{
				throw ErrorMessages2.CreateException(Utilities.GetTypeName(this), "You must set two parameters.", new object[0]);
			}
			string datevalue = args[0];
			string text = "";
			flag = (args.Length > 1);
			if (flag)
			{
				text = args[1];
			}
			flag = (datevalue != null && datevalue.Length > 0);
			string result;
			if (flag)
			{
				string text2 = "0";
				try
				{
					flag = (text != null && text.Length > 0);
					if (flag)
					{
						DateValue.ParseExact(datevalue, text);
					}
					else
					{
						DateValue.Parse(datevalue);
					}
					text2 = "1";
				}
				catch (Exception)
				{
					text2 = "0";
				}
				result = text2;
			}
			else
			{
				result = "0";
			}
			return result;
		}
	}
}
