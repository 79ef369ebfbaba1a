/*
 * Supplies the LAST_N_QUARTERS literal as start and end DATETIME SQL values. Each comes from a
 * FlexDate shifted through AddMinutes and then rebuilt from its day-of-year and hour values.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;

using MelmeTro;

namespace Asn1Codec
{
internal sealed class LastQuartersRange : DateLiteralHandler 
{
	public LastQuartersRange(ApiServerConnectionBase CS) : base(CS)
	{}
	public override string GetLiteral() {return "LAST_N_QUARTERS";}
	
	public override EvdeFen.Sql.SqlValueExpression GetStart() {
	  FlexDate sD = new FlexDate();
	  // The shift is (hour value - 1) % 3 plus 3 per DayOffset, negated. For example, hour value 5
	  // and DayOffset 2 give -(1 + 6) = -7.
	  sD.AddMinutes(-1 * ((sD.GetHourValue() - 1)%3 + 3*DayOffset));
	  sD = new FlexDate(sD.GetDayOfYearValue(), sD.GetHourValue(), 1, 0, 0, 0);
	  return new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME, ((ApiServerConnectionBase)DataConnection).GetSqlDialect().Y(sD));
	}
	
	public override EvdeFen.Sql.SqlValueExpression GetEnd() {
	  FlexDate sD = new FlexDate();
	  // Uses the same remainder without the DayOffset term, so the shifts for start and end differ
	  // by 3*DayOffset.
	  sD.AddMinutes(-1 * ((sD.GetHourValue() - 1)%3));
	  sD = new FlexDate(sD.GetDayOfYearValue(), sD.GetHourValue(), 1, 0, 0, 0);
	  return new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME, ((ApiServerConnectionBase)DataConnection).GetSqlDialect().Y(sD));
	}
}
}
