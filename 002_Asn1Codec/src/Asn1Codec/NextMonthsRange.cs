/*
 * Supplies the NEXT_N_MONTHS start and end DATETIME SQL values from the current FlexDate. Each is
 * shifted through AddMinutes and rebuilt from its day-of-year and hour values. The class also
 * nests two holder types that have only fields.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;

using MelmeTro;

namespace Asn1Codec
{
internal sealed class NextMonthsRange : DateLiteralHandler 
{
	public NextMonthsRange(ApiServerConnectionBase CS) : base(CS)
	{}
	public override string GetLiteral() {return "NEXT_N_MONTHS";}
	
	public override EvdeFen.Sql.SqlValueExpression GetStart() {
	  FlexDate sD = new FlexDate();
	  // A fixed shift of 1 that does not depend on DayOffset.
	  sD.AddMinutes(1);
	  sD = new FlexDate(sD.GetDayOfYearValue(), sD.GetHourValue(), 1, 0, 0, 0);
	  return new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME, ((ApiServerConnectionBase)DataConnection).GetSqlDialect().Y(sD));
	}
	
	public override EvdeFen.Sql.SqlValueExpression GetEnd() {
	  FlexDate sD = new FlexDate();
	  // The end shift is the start's 1 plus DayOffset, so with DayOffset 3 AddMinutes receives 4.
	  sD.AddMinutes(1 + DayOffset);
	  sD = new FlexDate(sD.GetDayOfYearValue(), sD.GetHourValue(), 1, 0, 0, 0);
	  return new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME, ((ApiServerConnectionBase)DataConnection).GetSqlDialect().Y(sD));
	}
	
	internal sealed class PostBackContext {
	  internal SnppPagerClient Owner;
	}
	
	internal sealed class ControlContext {
	  internal PublicKeyPacket Source;
	  internal EntryList Target;
	}
}
}
