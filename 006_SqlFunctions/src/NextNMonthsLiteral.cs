/*
 * Bounds for NEXT_N_MONTHS, pinned to day 1 at 00:00:00. The span starts with the next month, not
 * the current one.
 */
using EvdeFen.Sql;

// NEXT_N_MONTHS: from the 1st of next month through the 1st of the month
// N months after that.
namespace SqlFunctions
{
	internal sealed class NextNMonthsLiteral : DateLiteral
	{
		public NextNMonthsLiteral(CacheDataConnection c) : base(c)
		{
		}

		public override string Keyword()
		{
			string text = "NEXT_N_MONTHS";
			return text;
		}

		public override SqlValueExpression StartOfRange()
		{
			DateValue date = new DateValue();
			date.AddMonths(1);
			date = new DateValue(date.Year(), date.Month(), 1, 0, 0, 0);
			SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((CacheDataConnection)this.Connection).GetValueFormatter().FormatValue(date));
			return result;
		}

		public override SqlValueExpression EndOfRange()
		{
			DateValue date = new DateValue();
			// Example: reference day 15 May with Amount 2 moves forward 3 months, giving an end of
			// 1 August. With a start of 1 June, the range covers June and July.
			date.AddMonths(1 + this.Amount);
			date = new DateValue(date.Year(), date.Month(), 1, 0, 0, 0);
			SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((CacheDataConnection)this.Connection).GetValueFormatter().FormatValue(date));
			return result;
		}
	}
}
