/*
 * Returns the bounds of the Amount whole quarters after the quarter of a new DateValue. Each bound
 * is snapped to day 1 at midnight and formatted by the connection's value formatter as a DATETIME
 * SQL value.
 */
namespace SqlFunctions
{
sealed class NextQuartersRange : DateLiteral {


public NextQuartersRange(CacheDataConnection connection) : base(connection) {
}
public override string Keyword() {
      string keyword = "NEXT_N_QUARTERS";
      return keyword;
    }
public override EvdeFen.Sql.SqlValueExpression StartOfRange() {
      DateValue date = new DateValue();

      // Month 5 moves ahead 3 - (4 % 3) = 2 months to month 7, the first month of the following
      // quarter.
      date.AddMonths(3-((date.Month() - 1) % 3));
      date = new DateValue(date.Year(), date.Month(), 1, 0, 0, 0);

      EvdeFen.Sql.SqlValueExpression expression = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME, ((CacheDataConnection)this.Connection).GetValueFormatter().FormatValue(date));
      return expression;
    }
public override EvdeFen.Sql.SqlValueExpression EndOfRange() {
      DateValue date = new DateValue();

      // With Amount 2, month 5 moves ahead 2 + 6 = 8 months, to month 1 of the next year.
      date.AddMonths(3-((date.Month() - 1) % 3) + 3*Amount);
      date = new DateValue(date.Year(), date.Month(), 1, 0, 0, 0);

      EvdeFen.Sql.SqlValueExpression expression = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME, ((CacheDataConnection)this.Connection).GetValueFormatter().FormatValue(date));
      return expression;
    }
}

}
