/*
 * Bounds for LAST_N_MONTHS as DATETIME expressions, pinned to day 1. N is Amount, which stays 0
 * when the literal has no parameter.
 */
using EvdeFen.Sql;

// LAST_N_MONTHS: from the 1st of the month N months back through the 1st
// of this month.
namespace SqlFunctions
{
	internal sealed class LastNMonthsLiteral : DateLiteral
	{
		public LastNMonthsLiteral(CacheDataConnection c) : base(c)
		{
		}

		public override string Keyword()
		{
			string text = "LAST_N_MONTHS";
			return text;
		}

		public override SqlValueExpression StartOfRange()
		{
			DateValue date = new DateValue();
			// Example: reference day 15 May with Amount 3 goes back to February, giving 1
			// February. The end is 1 May, so the range holds February, March and April.
			date.AddMonths(-1 * this.Amount);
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
