/*
 * Bounds for NEXT_90_DAYS as formatted DATETIME expressions; both are truncated to midnight.
 */
using EvdeFen.Sql;

// NEXT_90_DAYS: window from today through 90 days from now.
namespace SqlFunctions
{
	internal sealed class Next90DaysLiteral : DateLiteral
	{
		public Next90DaysLiteral(CacheDataConnection c) : base(c)
		{
		}

		public override string Keyword()
		{
			string text = "NEXT_90_DAYS";
			return text;
		}

		public override SqlValueExpression StartOfRange()
		{
			DateValue date = new DateValue();
			date = new DateValue(date.Year(), date.Month(), date.Day(), 0, 0, 0);
			SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((CacheDataConnection)this.Connection).GetValueFormatter().FormatValue(date));
			return result;
		}

		public override SqlValueExpression EndOfRange()
		{
			DateValue date = new DateValue();
			// Example: the start is the reference day's midnight and the end is the midnight 90
			// days later. Since the end is exclusive in '=' rewrites, the range holds the
			// reference day and the 89 days after it.
			date.AddDays(90);
			date = new DateValue(date.Year(), date.Month(), date.Day(), 0, 0, 0);
			SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((CacheDataConnection)this.Connection).GetValueFormatter().FormatValue(date));
			return result;
		}
	}
}
