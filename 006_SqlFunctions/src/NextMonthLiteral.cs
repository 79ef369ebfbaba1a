/*
 * Bounds for NEXT_MONTH. Both methods move forward by whole months and then pin day 1 at 00:00:00.
 */
using EvdeFen.Sql;

// NEXT_MONTH: from the 1st of next month through the 1st of the month after.
namespace SqlFunctions
{
	internal sealed class NextMonthLiteral : DateLiteral
	{
		public NextMonthLiteral(CacheDataConnection c) : base(c)
		{
		}

		public override string Keyword()
		{
			string text = "NEXT_MONTH";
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
			// Example: a reference day of 20 March gives a start of 1 April and, after moving
			// forward 2 months here, an end of 1 May.
			date.AddMonths(2);
			date = new DateValue(date.Year(), date.Month(), 1, 0, 0, 0);
			SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((CacheDataConnection)this.Connection).GetValueFormatter().FormatValue(date));
			return result;
		}
	}
}
