/*
 * Bounds for LAST_N_DAYS are built from Amount. DateLiteralResolver sets Amount from the literal's
 * single positive integer parameter; without a parameter Amount stays 0.
 */
using EvdeFen.Sql;

// LAST_N_DAYS: window from N days ago through today.
namespace SqlFunctions
{
	internal sealed class LastNDaysLiteral : DateLiteral
	{
		public LastNDaysLiteral(CacheDataConnection c) : base(c)
		{
		}

		public override string Keyword()
		{
			string text = "LAST_N_DAYS";
			return text;
		}

		public override SqlValueExpression StartOfRange()
		{
			DateValue date = new DateValue();
			// Example: Amount 7 gives the midnight seven days back. With Amount 0 the start equals
			// the end, so an '=' rewrite matches no value.
			date.AddDays(-1 * this.Amount);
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
