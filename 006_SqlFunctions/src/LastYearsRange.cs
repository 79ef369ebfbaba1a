/*
 * Returns the bounds of the Amount whole years before the year of a new DateValue. The start moves
 * back Amount years, and both bounds are snapped to 1 January at midnight and formatted by the
 * connection's value formatter as DATETIME SQL values.
 */
namespace SqlFunctions
{
sealed class LastYearsRange : DateLiteral {


public LastYearsRange(CacheDataConnection connection) : base(connection) {
}
public override string Keyword() {
      string keyword = "LAST_N_YEARS";
      return keyword;
    }
public override EvdeFen.Sql.SqlValueExpression StartOfRange() {
      DateValue date = new DateValue();
      // From year Y with Amount 3 the start becomes 1 January of Y - 3, and EndOfRange gives 1
      // January of Y.
      date.AddYears(-1*Amount);
      date = new DateValue(date.Year(), 1, 1, 0, 0, 0);

      EvdeFen.Sql.SqlValueExpression expression = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME, ((CacheDataConnection)this.Connection).GetValueFormatter().FormatValue(date));
      return expression;
    }
public override EvdeFen.Sql.SqlValueExpression EndOfRange() {
      DateValue date = new DateValue();
      date = new DateValue(date.Year(), 1, 1, 0, 0, 0);

      EvdeFen.Sql.SqlValueExpression expression = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME, ((CacheDataConnection)this.Connection).GetValueFormatter().FormatValue(date));
      return expression;
    }
}

}
