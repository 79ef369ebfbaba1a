/*
 * Bounds for NEXT_N_WEEKS. The start steps forward 7 − DayOfWeekNumber days, and the end adds a
 * further 7 × Amount days.
 */
using EvdeFen.Sql;

// NEXT_N_WEEKS: from the start of next week through N weeks after that.
namespace SqlFunctions
{
	internal sealed class NextNWeeksLiteral : DateLiteral
	{
		public NextNWeeksLiteral(CacheDataConnection c) : base(c)
		{
		}

		public override string Keyword()
		{
			string text = "NEXT_N_WEEKS";
			return text;
		}

		public override SqlValueExpression StartOfRange()
		{
			DateValue date = new DateValue();
			date.AddDays(7 - date.DayOfWeekNumber());
			date = new DateValue(date.Year(), date.Month(), date.Day(), 0, 0, 0);
			SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((CacheDataConnection)this.Connection).GetValueFormatter().FormatValue(date));
			return result;
		}

		public override SqlValueExpression EndOfRange()
		{
			DateValue date = new DateValue();
			// Example: DayOfWeekNumber 3 and Amount 2 give a start 4 days ahead and an end 4 + 14
			// = 18 days ahead, both at midnight.
			date.AddDays(7 - date.DayOfWeekNumber() + 7 * this.Amount);
			date = new DateValue(date.Year(), date.Month(), date.Day(), 0, 0, 0);
			SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((CacheDataConnection)this.Connection).GetValueFormatter().FormatValue(date));
			return result;
		}
	}
}
