/*
 * Bounds for NEXT_WEEK. Both move forward from the reference day by a number of days that depends
 * on DayOfWeekNumber.
 */
using EvdeFen.Sql;

// NEXT_WEEK: from the start of next week to the start of the week after.
namespace SqlFunctions
{
	internal sealed class NextWeekLiteral : DateLiteral
	{
		public NextWeekLiteral(CacheDataConnection c) : base(c)
		{
		}

		public override string Keyword()
		{
			string text = "NEXT_WEEK";
			return text;
		}

		public override SqlValueExpression StartOfRange()
		{
			DateValue date = new DateValue();
			// Example: DayOfWeekNumber 5 gives a start 2 days ahead and an end 9 days ahead. The
			// range is 7 days long whatever the weekday number.
			date.AddDays(7 - date.DayOfWeekNumber());
			date = new DateValue(date.Year(), date.Month(), date.Day(), 0, 0, 0);
			SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((CacheDataConnection)this.Connection).GetValueFormatter().FormatValue(date));
			return result;
		}

		public override SqlValueExpression EndOfRange()
		{
			DateValue date = new DateValue();
			date.AddDays(7 - date.DayOfWeekNumber() + 7);
			date = new DateValue(date.Year(), date.Month(), date.Day(), 0, 0, 0);
			SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((CacheDataConnection)this.Connection).GetValueFormatter().FormatValue(date));
			return result;
		}
	}
}
