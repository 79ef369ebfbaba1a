/*
 * Compares the attribute date with a parameter date, or with the current time when none is given.
 * It returns the signed result of DateValue.CompareTo as text.
 */
using System;
using SqlFunctions;

namespace SqlFunctions
{
	[Serializable]
	internal class DateCompareFormatter : FormatterBase, 
		RssFormatterBase
	{
		public string Info()
		{
			string result = "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "([value][, inputformat])]' desc='Returns a signed number indicating the relative values of dates represented by the attribute value and parameter value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='value' desc='The optional string representation of the date that will be compared with the attribute value. Default is now.'/><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='A signed number that will be less than 0 if date represented by attribute value is after the date represented by parameter value, 0 if they are they same, greater than 0 if  if date represented by attribute value is before the date represented by parameter value.'/></mirorel:info>";
			return result;
		}

		public override string Format(string value, string[] parameters)
		{
			string result;
			try
			{
				DateValue compareDate = DateValue.CreateNow();
				// One input format, taken from the second parameter, governs both the parameter
				// date and the attribute date. When it is null, the parse helpers choose the
				// format.
				string inputFormat = null;
				if (parameters != null)
				{
					if (parameters.Length > 1)
					{
						inputFormat = parameters[1];
					}
					// An empty first parameter keeps the comparison date at now, so a format can
					// be given alone by leaving the first parameter blank.
					if (parameters.Length > 0 && !Utilities.IsNullOrEmpty(parameters[0]))
					{
						compareDate = DateValue.ParseExact(parameters[0], inputFormat);
					}
				}
				// ParseConfigValue receives the current time as its fallback date.
				DateValue date = Utilities.ParseConfigValue(value, DateValue.CreateNow(), inputFormat);
				result = Utilities.IntToString(date.CompareTo(compareDate));
			}
			catch (Exception ex)
			{
				// Any failure, including a parse error, is rethrown as a NamedException carrying
				// this formatter's type name and the original message.
				throw new NamedException(Utilities.GetTypeName(this), Utilities.GetMessage(ex));
			}
			return result;
		}
	}
}
