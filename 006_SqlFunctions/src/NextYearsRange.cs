/*
 * Returns the bounds of the Amount years that follow the year of a new DateValue. Both bounds are
 * snapped to 1 January at midnight and formatted by the connection's value formatter as DATETIME
 * SQL values.
 */
namespace SqlFunctions
{
sealed class NextYearsRange : DateLiteral {


public NextYearsRange(CacheDataConnection connection) : base(connection) {
}
public override string Keyword() {
      string keyword = "NEXT_N_YEARS";
      return keyword;
    }
public override EvdeFen.Sql.SqlValueExpression StartOfRange() {
      DateValue date = new DateValue();

      date.AddYears(1);
      date = new DateValue(date.Year(), 1, 1, 0, 0, 0);
      
      EvdeFen.Sql.SqlValueExpression expression = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME, ((CacheDataConnection)this.Connection).GetValueFormatter().FormatValue(date));
      return expression;
    }
public override EvdeFen.Sql.SqlValueExpression EndOfRange() {
      DateValue date = new DateValue();

      // From year Y with Amount 2 the start is 1 January of Y + 1 and this end is 1 January of Y +
      // 3.
      date.AddYears(1+Amount);
      date = new DateValue(date.Year(), 1, 1, 0, 0, 0);
      
      EvdeFen.Sql.SqlValueExpression expression = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME, ((CacheDataConnection)this.Connection).GetValueFormatter().FormatValue(date));
      return expression;
    }
}

}
