/*
 * Bounds for TOMORROW. Each is the reference day moved forward by whole days and set to midnight.
 */
using EvdeFen.Sql;

// TOMORROW: bounds are tomorrow's midnight and the day after that.
namespace SqlFunctions
{
	internal sealed class TomorrowLiteral : DateLiteral
	{
		public TomorrowLiteral(CacheDataConnection c) : base(c)
		{
		}

		public override string Keyword()
		{
			string text = "TOMORROW";
			return text;
		}

		public override SqlValueExpression StartOfRange()
		{
			DateValue date = new DateValue();
			date.AddDays(1);
			date = new DateValue(date.Year(), date.Month(), date.Day(), 0, 0, 0);
			SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((CacheDataConnection)this.Connection).GetValueFormatter().FormatValue(date));
			return result;
		}

		public override SqlValueExpression EndOfRange()
		{
			DateValue date = new DateValue();
			// Example: a reference day of 10 June gives a start of 11 June 00:00 and an end of 12
			// June 00:00. The end is exclusive in '=' rewrites, so only 11 June matches.
			date.AddDays(2);
			date = new DateValue(date.Year(), date.Month(), date.Day(), 0, 0, 0);
			SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((CacheDataConnection)this.Connection).GetValueFormatter().FormatValue(date));
			return result;
		}
	}
}
