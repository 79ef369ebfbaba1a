/*
 * Returns the bounds of the Amount whole quarters before the quarter of a new DateValue. Each
 * bound is snapped to day 1 at midnight and formatted by the connection's value formatter as a
 * DATETIME SQL value.
 */
namespace SqlFunctions
{
sealed class LastQuartersRange : DateLiteral {


public LastQuartersRange(CacheDataConnection connection) : base(connection) {
}
public override string Keyword() {
      string keyword = "LAST_N_QUARTERS";
      return keyword;
    }
public override EvdeFen.Sql.SqlValueExpression StartOfRange() {
      DateValue date = new DateValue();
      // Month 5 with Amount 2 steps back (4 % 3) + 6 = 7 months, to month 10 of the year before.
      date.AddMonths(-1*(((date.Month() - 1) % 3) + (3 * Amount)));
      date = new DateValue(date.Year(), date.Month(), 1, 0, 0, 0);

      EvdeFen.Sql.SqlValueExpression expression = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME, ((CacheDataConnection)this.Connection).GetValueFormatter().FormatValue(date));
      return expression;
    }
public override EvdeFen.Sql.SqlValueExpression EndOfRange() {
      DateValue date = new DateValue();

      // Month 5 steps back 1 month to month 4, the first month of its quarter, which is where the
      // span stops.
      date.AddMonths(-1*((date.Month() - 1) % 3));
      date = new DateValue(date.Year(), date.Month(), 1, 0, 0, 0);

      EvdeFen.Sql.SqlValueExpression expression = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME, ((CacheDataConnection)this.Connection).GetValueFormatter().FormatValue(date));
      return expression;
    }
}

}
