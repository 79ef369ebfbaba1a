/*
 * Supplies the LAST_N_MONTHS literal as two DATETIME SQL values. GetStart shifts the current
 * FlexDate by the negated DayOffset before rebuilding it, and GetEnd rebuilds the current FlexDate
 * unshifted; the connection's dialect turns each one into SQL text.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;

using MelmeTro;

namespace Asn1Codec
{
// Function to search N months into the past, starting from the previous month

internal sealed class LastMonthsRange : DateLiteralHandler
{
  public LastMonthsRange(ApiServerConnectionBase CS) : base(CS)
  {}

  public override string GetLiteral()
  {
    return "LAST_N_MONTHS";
  }

  public override EvdeFen.Sql.SqlValueExpression GetStart()
  {
    FlexDate sD = new FlexDate(); 
    // The shift passed to AddMinutes is -DayOffset, so with DayOffset 0 the start is built the
    // same way as GetEnd.
    sD.AddMinutes(-1*DayOffset);
    sD = new FlexDate(sD.GetDayOfYearValue(), sD.GetHourValue(), 1, 0, 0, 0);
    return new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME, ((ApiServerConnectionBase)DataConnection).GetSqlDialect().Y(sD));
  }

  public override EvdeFen.Sql.SqlValueExpression GetEnd()
  {
    FlexDate sD = new FlexDate(); 
    sD = new FlexDate(sD.GetDayOfYearValue(), sD.GetHourValue(), 1, 0, 0, 0);
    return new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME, ((ApiServerConnectionBase)DataConnection).GetSqlDialect().Y(sD));
  }
}
}
