/*
 * Bounds for THIS_WEEK. Both move from the reference day by steps based on DayOfWeekNumber, then
 * drop the time of day.
 */
using EvdeFen.Sql;

// THIS_WEEK: from the start of the current week to the start of next week.
namespace SqlFunctions
{
	internal sealed class ThisWeekLiteral : DateLiteral
	{
		public ThisWeekLiteral(CacheDataConnection c) : base(c)
		{
		}

		public override string Keyword()
		{
			string text = "THIS_WEEK";
			return text;
		}

		public override SqlValueExpression StartOfRange()
		{
			DateValue date = new DateValue();
			// Example: DayOfWeekNumber 4 gives a start 4 days back and an end 3 days ahead, 7 days
			// apart. With 0, the start is the reference day itself.
			date.AddDays(-1 * date.DayOfWeekNumber());
			date = new DateValue(date.Year(), date.Month(), date.Day(), 0, 0, 0);
			SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((CacheDataConnection)this.Connection).GetValueFormatter().FormatValue(date));
			return result;
		}

		public override SqlValueExpression EndOfRange()
		{
			DateValue date = new DateValue();
			date.AddDays(7 - date.DayOfWeekNumber());
			date = new DateValue(date.Year(), date.Month(), date.Day(), 0, 0, 0);
			SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((CacheDataConnection)this.Connection).GetValueFormatter().FormatValue(date));
			return result;
		}
	}
}
