/*
 * Bounds for TODAY as DATETIME expressions: the reference day rebuilt at 00:00:00, and the same
 * one day later.
 */
using EvdeFen.Sql;

// TODAY: bounds are today's midnight and tomorrow's midnight.
namespace SqlFunctions
{
	internal sealed class TodayLiteral : DateLiteral
	{
		public TodayLiteral(CacheDataConnection c) : base(c)
		{
		}

		public override string Keyword()
		{
			string text = "TODAY";
			return text;
		}

		public override SqlValueExpression StartOfRange()
		{
			DateValue date = new DateValue();
			// Setting hour, minute and second to 0 drops the time of day. Without this, an '='
			// rewrite would miss rows from earlier on the same day.
			date = new DateValue(date.Year(), date.Month(), date.Day(), 0, 0, 0);
			SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((CacheDataConnection)this.Connection).GetValueFormatter().FormatValue(date));
			return result;
		}

		public override SqlValueExpression EndOfRange()
		{
			DateValue date = new DateValue();
			date.AddDays(1);
			date = new DateValue(date.Year(), date.Month(), date.Day(), 0, 0, 0);
			SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((CacheDataConnection)this.Connection).GetValueFormatter().FormatValue(date));
			return result;
		}
	}
}
