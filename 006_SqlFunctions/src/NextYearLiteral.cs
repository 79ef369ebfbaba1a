/*
 * Bounds for NEXT_YEAR. Every DateValue is rebuilt on 1 January at midnight, so only the reference
 * year counts.
 */
using EvdeFen.Sql;

// NEXT_YEAR: January 1st of next year through January 1st of the year after.
namespace SqlFunctions
{
	internal sealed class NextYearLiteral : DateLiteral
	{
		public NextYearLiteral(CacheDataConnection c) : base(c)
		{
		}

		public override string Keyword()
		{
			string text = "NEXT_YEAR";
			return text;
		}

		public override SqlValueExpression StartOfRange()
		{
			DateValue date = new DateValue();
			date.AddYears(1);
			date = new DateValue(date.Year(), 1, 1, 0, 0, 0);
			SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((CacheDataConnection)this.Connection).GetValueFormatter().FormatValue(date));
			return result;
		}

		public override SqlValueExpression EndOfRange()
		{
			DateValue date = new DateValue();
			// Example: a reference date in year Y gives a start of 1 January of Y + 1 and, after
			// adding 2 years here, an end of 1 January of Y + 2.
			date.AddYears(2);
			date = new DateValue(date.Year(), 1, 1, 0, 0, 0);
			SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((CacheDataConnection)this.Connection).GetValueFormatter().FormatValue(date));
			return result;
		}
	}
}
