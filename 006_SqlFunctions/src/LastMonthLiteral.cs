/*
 * Gives LAST_MONTH its DATETIME bounds; each is a DateValue rebuilt on day 1 at 00:00:00 and
 * formatted through the connection.
 */
using EvdeFen.Sql;

// LAST_MONTH: from the 1st of last month through the 1st of this month.
namespace SqlFunctions
{
	internal sealed class LastMonthLiteral : DateLiteral
	{
		public LastMonthLiteral(CacheDataConnection c) : base(c)
		{
		}

		public override string Keyword()
		{
			string text = "LAST_MONTH";
			return text;
		}

		public override SqlValueExpression StartOfRange()
		{
			DateValue date = new DateValue();
			// Example: a reference day of 15 March moves to February, and setting day 1 gives 1
			// February. The end bound is 1 March, so the span is all of February.
			date.AddMonths(-1);
			date = new DateValue(date.Year(), date.Month(), 1, 0, 0, 0);
			SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((CacheDataConnection)this.Connection).GetValueFormatter().FormatValue(date));
			return result;
		}

		public override SqlValueExpression EndOfRange()
		{
			DateValue date = new DateValue();
			date = new DateValue(date.Year(), date.Month(), 1, 0, 0, 0);
			SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((CacheDataConnection)this.Connection).GetValueFormatter().FormatValue(date));
			return result;
		}
	}
}
