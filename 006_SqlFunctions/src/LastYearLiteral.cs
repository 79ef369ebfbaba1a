/*
 * Bounds for LAST_YEAR. Each DateValue is rebuilt on 1 January at 00:00:00, so only the year of
 * the reference date matters.
 */
using EvdeFen.Sql;

// LAST_YEAR: January 1st of last year through January 1st of this year.
namespace SqlFunctions
{
	internal sealed class LastYearLiteral : DateLiteral
	{
		public LastYearLiteral(CacheDataConnection c) : base(c)
		{
		}

		public override string Keyword()
		{
			string text = "LAST_YEAR";
			return text;
		}

		public override SqlValueExpression StartOfRange()
		{
			DateValue date = new DateValue();
			// Example: a reference date in year Y gives a start of 1 January of Y − 1 and an end
			// of 1 January of Y.
			date.AddYears(-1);
			date = new DateValue(date.Year(), 1, 1, 0, 0, 0);
			SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((CacheDataConnection)this.Connection).GetValueFormatter().FormatValue(date));
			return result;
		}

		public override SqlValueExpression EndOfRange()
		{
			DateValue date = new DateValue();
			date = new DateValue(date.Year(), 1, 1, 0, 0, 0);
			SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((CacheDataConnection)this.Connection).GetValueFormatter().FormatValue(date));
			return result;
		}
	}
}
