/*
 * Bounds for THIS_YEAR as DATETIME expressions, rebuilt on 1 January at 00:00:00.
 */
using EvdeFen.Sql;

// THIS_YEAR: January 1st of this year through January 1st of next year.
namespace SqlFunctions
{
	internal sealed class ThisYearLiteral : DateLiteral
	{
		public ThisYearLiteral(CacheDataConnection c) : base(c)
		{
		}

		public override string Keyword()
		{
			string text = "THIS_YEAR";
			return text;
		}

		public override SqlValueExpression StartOfRange()
		{
			DateValue date = new DateValue();
			date = new DateValue(date.Year(), 1, 1, 0, 0, 0);
			SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((CacheDataConnection)this.Connection).GetValueFormatter().FormatValue(date));
			return result;
		}

		public override SqlValueExpression EndOfRange()
		{
			DateValue date = new DateValue();
			// Example: a reference date in year Y gives a start of 1 January of Y and an end of 1
			// January of Y + 1; an '=' rewrite excludes the end.
			date.AddYears(1);
			date = new DateValue(date.Year(), 1, 1, 0, 0, 0);
			SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((CacheDataConnection)this.Connection).GetValueFormatter().FormatValue(date));
			return result;
		}
	}
}
