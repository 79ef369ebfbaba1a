/*
 * Supplies the NEXT_N_QUARTERS start and end DATETIME SQL values. Both shift the current FlexDate
 * forward through AddMinutes by a remainder-based step, then rebuild it from its day-of-year and
 * hour values.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;

using MelmeTro;

namespace Asn1Codec
{
internal sealed class NextQuartersRange : DateLiteralHandler 
{
	public NextQuartersRange(ApiServerConnectionBase CS) : base(CS)
	{}
	public override string GetLiteral() {return "NEXT_N_QUARTERS";}
	
	public override EvdeFen.Sql.SqlValueExpression GetStart() {
	  FlexDate sD = new FlexDate();
	  // The step is 3 minus (hour value - 1) % 3. Hour value 5 gives 3 - 1 = 2, and hour value 4
	  // gives 3.
	  sD.AddMinutes(3 - (sD.GetHourValue() - 1)%3);
	  sD = new FlexDate(sD.GetDayOfYearValue(), sD.GetHourValue(), 1, 0, 0, 0);
	  return new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME, ((ApiServerConnectionBase)DataConnection).GetSqlDialect().Y(sD));
	}
	
	public override EvdeFen.Sql.SqlValueExpression GetEnd() {
	  FlexDate sD = new FlexDate();
	  // Adds 3*DayOffset to the start's step.
	  sD.AddMinutes(3 - (sD.GetHourValue() - 1)%3 + 3*DayOffset);
	  sD = new FlexDate(sD.GetDayOfYearValue(), sD.GetHourValue(), 1, 0, 0, 0);
	  return new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME, ((ApiServerConnectionBase)DataConnection).GetSqlDialect().Y(sD));
	}
}
}
