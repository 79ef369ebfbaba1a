/*
 * Implements EOMONTH. It validates one or two string arguments, parses the first as a DateValue
 * and the optional second as an integer month offset, then returns the last day of the offset
 * month as a yyyy-MM-dd string. Every validation failure is raised through
 * ErrorMessages2.CreateException under this type's name.
 */
using System;
namespace SqlFunctions
{
	internal class EomonthFunction : FunctionBase, RssFormatterBase
	{
		public string Info()
		{
			string text = "<mirorel:info title='EOMONTH(start_date [, integer_month_to_add ])' desc='Returns the last day of the month that contains the specified date with an optional offset.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='start_date' desc='The datetime expression specifying the date for which to return the last day of the month.' req=true /><input name='month_to_add' desc='The optional integer expression specifying the number of months to add to start_date.' /><output desc='The date of the last day of the month.' xs:type='date'/></mirorel:info>";
			return text;
		}
		public override string Evaluate(string[] args)
		{
			bool flag = args.Length >= 1;
			if (!flag)
			{
				throw ErrorMessages2.CreateException(Utilities.GetTypeName(this), "At least one parameter is required.", new object[0]);
			}
			flag = (args.Length <= 2);
			if (!flag)
			{
				throw ErrorMessages2.CreateException(Utilities.GetTypeName(this), "You must set two parameters.", new object[0]);
			}
			string start_date = args[0];
			string text = "";
			flag = (args.Length > 1);
			if (flag)
			{
				text = args[1];
			}
			// The offset defaults to 0 when the second argument is absent or empty, so EOMONTH of
			// a single date gives the end of that date's own month.
			int num = 0;
			flag = (start_date != null && start_date.Length > 0);
			if (!flag)
			{
				throw ErrorMessages2.CreateException(Utilities.GetTypeName(this), "The value for start_date is not a valid date.", new object[0]);
			}
			DateValue date = null;
			try
			{
				date = DateValue.Parse(start_date);
			}
			catch (Exception)
			{
				throw ErrorMessages2.CreateException(Utilities.GetTypeName(this), "The value for start_date is not a valid date.", new object[0]);
			}
			try
			{
				flag = (text != null && text.Length > 0);
				if (flag)
				{
					num = int.Parse(text);
				}
			}
			catch (Exception)
			{
				throw ErrorMessages2.CreateException(Utilities.GetTypeName(this), "The value for month_to_add must be an integer.", new object[0]);
			}
			// Moves num + 1 months ahead, takes day 1 of that month and steps back one day, which
			// lands on the last day of the target month. For 2024-01-15 with offset 1 this gives
			// 2024-03-01, then 2024-02-29.
			date.AddMonths(num + 1);
			DateValue endOfMonth = new DateValue(date.Year(), date.Month(), 1);
			endOfMonth.AddDays(-1);
			return endOfMonth.Format("yyyy-MM-dd");
		}
	}
}
