/*
 * Bounds for NEXT_QUARTER, worked out from the month's offset inside its three-month block, (Month
 * − 1) % 3.
 */
using EvdeFen.Sql;

// NEXT_QUARTER: first day of the next quarter through first day of the
// quarter after.
namespace SqlFunctions
{
	internal sealed class NextQuarterLiteral : DateLiteral
	{
		public NextQuarterLiteral(CacheDataConnection c) : base(c)
		{
		}

		public override string Keyword()
		{
			string text = "NEXT_QUARTER";
			return text;
		}

		public override SqlValueExpression StartOfRange()
		{
			DateValue date = new DateValue();
			// Example: month 5 has offset 1, so the start moves 2 months to 1 July and the end
			// moves 5 months to 1 October. Month 3 moves 1 and 4 months, to 1 April and 1 July.
			date.AddMonths(3 - (date.Month() - 1) % 3);
			date = new DateValue(date.Year(), date.Month(), 1, 0, 0, 0);
			SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((CacheDataConnection)this.Connection).GetValueFormatter().FormatValue(date));
			return result;
		}

		public override SqlValueExpression EndOfRange()
		{
			DateValue date = new DateValue();
			date.AddMonths(6 - (date.Month() - 1) % 3);
			date = new DateValue(date.Year(), date.Month(), 1, 0, 0, 0);
			SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((CacheDataConnection)this.Connection).GetValueFormatter().FormatValue(date));
			return result;
		}
	}
}
