/*
 * Bounds for LAST_QUARTER. They come from how far the month lies into its three-month block:
 * (Month − 1) % 3 is 0, 1 or 2.
 */
using EvdeFen.Sql;

// LAST_QUARTER: first day of last quarter through first day of this quarter.
namespace SqlFunctions
{
	internal sealed class LastQuarterLiteral : DateLiteral
	{
		public LastQuarterLiteral(CacheDataConnection c) : base(c)
		{
		}

		public override string Keyword()
		{
			string text = "LAST_QUARTER";
			return text;
		}

		public override SqlValueExpression StartOfRange()
		{
			DateValue date = new DateValue();
			// Example: month 5 gives 4 % 3 + 3 = 4, so the start moves back from May to 1 January.
			// The end moves back 1 month, to 1 April.
			date.AddMonths(-1 * ((date.Month() - 1) % 3 + 3));
			date = new DateValue(date.Year(), date.Month(), 1, 0, 0, 0);
			SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((CacheDataConnection)this.Connection).GetValueFormatter().FormatValue(date));
			return result;
		}

		public override SqlValueExpression EndOfRange()
		{
			DateValue date = new DateValue();
			date.AddMonths(-1 * ((date.Month() - 1) % 3));
			date = new DateValue(date.Year(), date.Month(), 1, 0, 0, 0);
			SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((CacheDataConnection)this.Connection).GetValueFormatter().FormatValue(date));
			return result;
		}
	}
}
