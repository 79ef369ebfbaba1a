/*
 * Implements FORMAT. The value is formatted as a date if DateValue.Parse accepts it, otherwise as
 * a decimal if it parses as a number, and otherwise it is returned unchanged.
 */
using System;
using System.Globalization;
namespace SqlFunctions
{
	internal class FormatFunction2 : FunctionBase, RssFormatterBase
	{
		public string Info()
		{
			string text = "<mirorel:info title='FORMAT(value, format)' desc='Returns the value formatted with the specified format.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='value' desc='The string to format.' req='true' /><input name='format' desc='The string specifying the syntax of the date format.' req='true'/><output desc='The formatted string.'/></mirorel:info>";
			return text;
		}
		public override string Evaluate(string[] args)
		{
			bool flag = args != null && args.Length == 2;
			if (!flag)
			{
				throw ErrorMessages2.CreateException(Utilities.GetTypeName(this), "Two parameters are required.", new object[0]);
			}
			string value = args[0];
			string format = args[1];
			string result;
			try
			{
				result = DateValue.Parse(value).Format(format);
			}
			catch (Exception)
			{
				decimal value2;
				// Numbers are read with the invariant culture and any number style, then written
				// with decimal.ToString(format), which uses the current culture. For "1234.5" and
				// "N2" under an en-US culture the result is "1,234.50".
				flag = decimal.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out value2);
				if (flag)
				{
					result = value2.ToString(format);
				}
				else
				{
					result = value;
				}
			}
			return result;
		}
	}
}
