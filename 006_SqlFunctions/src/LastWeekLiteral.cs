/*
 * Bounds for LAST_WEEK. Both are midnights reached by stepping back DayOfWeekNumber days; the
 * start steps back 7 more.
 */
using EvdeFen.Sql;

// LAST_WEEK: from the start of last week to the start of the current week.
namespace SqlFunctions
{
	internal sealed class LastWeekLiteral : DateLiteral
	{
		public LastWeekLiteral(CacheDataConnection c) : base(c)
		{
		}

		public override string Keyword()
		{
			string text = "LAST_WEEK";
			return text;
		}

		public override SqlValueExpression StartOfRange()
		{
			DateValue date = new DateValue();
			// Example: DayOfWeekNumber 2 gives a start 9 days back and an end 2 days back. That is
			// exactly 7 days, with the end excluded in '=' rewrites.
			date.AddDays(-1 * (date.DayOfWeekNumber() + 7));
			date = new DateValue(date.Year(), date.Month(), date.Day(), 0, 0, 0);
			SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((CacheDataConnection)this.Connection).GetValueFormatter().FormatValue(date));
			return result;
		}

		public override SqlValueExpression EndOfRange()
		{
			DateValue date = new DateValue();
			date.AddDays(-1 * date.DayOfWeekNumber());
			date = new DateValue(date.Year(), date.Month(), date.Day(), 0, 0, 0);
			SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((CacheDataConnection)this.Connection).GetValueFormatter().FormatValue(date));
			return result;
		}
	}
}
