/*
 * Bounds for NEXT_N_DAYS. Amount comes from the literal's parameter through DateLiteralResolver
 * and is 0 when no parameter is given.
 */
using EvdeFen.Sql;

// NEXT_N_DAYS: window from today through N days from now (N is the
// literal's numeric parameter).
namespace SqlFunctions
{
	internal sealed class NextNDaysLiteral : DateLiteral
	{
		public NextNDaysLiteral(CacheDataConnection c) : base(c)
		{
		}

		public override string Keyword()
		{
			string text = "NEXT_N_DAYS";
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
			// Example: Amount 10 puts the end at the midnight ten days after the reference day.
			// With Amount 0 the end equals the start, and an '=' rewrite matches no value.
			date.AddDays(this.Amount);
			date = new DateValue(date.Year(), date.Month(), date.Day(), 0, 0, 0);
			SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((CacheDataConnection)this.Connection).GetValueFormatter().FormatValue(date));
			return result;
		}
	}
}
