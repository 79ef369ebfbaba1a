/*
 * Supplies the DATETIME bounds for LAST_90_DAYS. Each method shifts a fresh DateValue, rebuilds it
 * at 00:00:00 and formats it with the connection's value formatter.
 */
using EvdeFen.Sql;

// LAST_90_DAYS: window from 90 days ago through today.
namespace SqlFunctions
{
	internal sealed class Last90DaysLiteral : DateLiteral
	{
		public Last90DaysLiteral(CacheDataConnection c) : base(c)
		{
		}

		public override string Keyword()
		{
			string text = "LAST_90_DAYS";
			return text;
		}

		public override SqlValueExpression StartOfRange()
		{
			DateValue date = new DateValue();
			// The start is the midnight 90 days back. The end is the reference day's own midnight,
			// and '=' rewrites treat the end as exclusive, so the reference day is outside the
			// range.
			date.AddDays(-90);
			date = new DateValue(date.Year(), date.Month(), date.Day(), 0, 0, 0);
			SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((CacheDataConnection)this.Connection).GetValueFormatter().FormatValue(date));
			return result;
		}

		public override SqlValueExpression EndOfRange()
		{
			DateValue date = new DateValue();
			date = new DateValue(date.Year(), date.Month(), date.Day(), 0, 0, 0);
			SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((CacheDataConnection)this.Connection).GetValueFormatter().FormatValue(date));
			return result;
		}
	}
}
