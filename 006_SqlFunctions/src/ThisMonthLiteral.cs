/*
 * Bounds for THIS_MONTH. Both are day 1 at 00:00:00, formatted by the connection's value
 * formatter.
 */
using EvdeFen.Sql;

// THIS_MONTH: from the 1st of this month through the 1st of next month.
namespace SqlFunctions
{
	internal sealed class ThisMonthLiteral : DateLiteral
	{
		public ThisMonthLiteral(CacheDataConnection c) : base(c)
		{
		}

		public override string Keyword()
		{
			string text = "THIS_MONTH";
			return text;
		}

		public override SqlValueExpression StartOfRange()
		{
			DateValue date = new DateValue();
			date = new DateValue(date.Year(), date.Month(), 1, 0, 0, 0);
			SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((CacheDataConnection)this.Connection).GetValueFormatter().FormatValue(date));
			return result;
		}

		public override SqlValueExpression EndOfRange()
		{
			DateValue date = new DateValue();
			// Example: a reference day of 10 August gives a start of 1 August and an end of 1
			// September. Only the month step matters, because the day is reset to 1.
			date.AddMonths(1);
			date = new DateValue(date.Year(), date.Month(), 1, 0, 0, 0);
			SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((CacheDataConnection)this.Connection).GetValueFormatter().FormatValue(date));
			return result;
		}
	}
}
