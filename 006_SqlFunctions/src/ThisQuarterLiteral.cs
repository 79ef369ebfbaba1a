/*
 * Bounds for THIS_QUARTER. (Month − 1) % 3 is how many months the reference month lies past the
 * first month of its quarter.
 */
using EvdeFen.Sql;

// THIS_QUARTER: first day of the current quarter through first day of the
// next quarter.
namespace SqlFunctions
{
	internal sealed class ThisQuarterLiteral : DateLiteral
	{
		public ThisQuarterLiteral(CacheDataConnection c) : base(c)
		{
		}

		public override string Keyword()
		{
			string text = "THIS_QUARTER";
			return text;
		}

		public override SqlValueExpression StartOfRange()
		{
			DateValue date = new DateValue();
			// Example: month 8 has offset 1, so the start steps back to 1 July and the end steps
			// forward 2 months to 1 October. For month 7 the offset is 0 and the end step is 3.
			date.AddMonths(-1 * ((date.Month() - 1) % 3));
			date = new DateValue(date.Year(), date.Month(), 1, 0, 0, 0);
			SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((CacheDataConnection)this.Connection).GetValueFormatter().FormatValue(date));
			return result;
		}

		public override SqlValueExpression EndOfRange()
		{
			DateValue date = new DateValue();
			date.AddMonths(3 - (date.Month() - 1) % 3);
			date = new DateValue(date.Year(), date.Month(), 1, 0, 0, 0);
			SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((CacheDataConnection)this.Connection).GetValueFormatter().FormatValue(date));
			return result;
		}
	}
}
