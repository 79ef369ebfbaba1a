/*
 * Bounds for YESTERDAY as formatted DATETIME expressions, each truncated to midnight.
 */
using EvdeFen.Sql;

// YESTERDAY: bounds are yesterday's midnight and today's midnight.
namespace SqlFunctions
{
	internal sealed class YesterdayLiteral : DateLiteral
	{
		public YesterdayLiteral(CacheDataConnection c) : base(c)
		{
		}

		public override string Keyword()
		{
			string text = "YESTERDAY";
			return text;
		}

		public override SqlValueExpression StartOfRange()
		{
			DateValue date = new DateValue();
			// Example: reference day 10 June gives a start of 9 June 00:00 and an end of 10 June
			// 00:00. An '=' rewrite excludes the end, so all of 9 June matches and nothing later.
			date.AddDays(-1);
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
