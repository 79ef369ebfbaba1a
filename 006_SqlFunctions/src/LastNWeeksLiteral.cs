/*
 * Bounds for LAST_N_WEEKS. Both methods step back DayOfWeekNumber days; StartOfRange then goes a
 * further 7 × Amount days back.
 */
using EvdeFen.Sql;

// LAST_N_WEEKS: from the start of the week N weeks back through the start
// of the current week.
namespace SqlFunctions
{
	internal sealed class LastNWeeksLiteral : DateLiteral
	{
		public LastNWeeksLiteral(CacheDataConnection c) : base(c)
		{
		}

		public override string Keyword()
		{
			string text = "LAST_N_WEEKS";
			return text;
		}

		public override SqlValueExpression StartOfRange()
		{
			DateValue date = new DateValue();
			// Example: DayOfWeekNumber 3 and Amount 2 give a start 17 days back and an end 3 days
			// back, both at midnight, which is a 14-day span.
			date.AddDays(-1 * (date.DayOfWeekNumber() + 7 * this.Amount));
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
