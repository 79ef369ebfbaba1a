/*
 * Supplies the LAST_N_YEARS start and end DATETIME SQL values. Both rebuild the current FlexDate
 * from its day-of-year value with 1, 1 and zeros, and only GetStart first calls AddMicroseconds
 * with the negated DayOffset.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;

using MelmeTro;

namespace Asn1Codec
{
internal sealed class LastYearsRange : DateLiteralHandler 
{
	public LastYearsRange(ApiServerConnectionBase CS) : base(CS)
	{}
	public override string GetLiteral() {return "LAST_N_YEARS";}
	
	public override EvdeFen.Sql.SqlValueExpression GetStart() {
	  FlexDate sD = new FlexDate();
	  sD.AddMicroseconds(-1 * DayOffset);
	  sD = new FlexDate(sD.GetDayOfYearValue(), 1, 1, 0, 0, 0);
	  return new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME, ((ApiServerConnectionBase)DataConnection).GetSqlDialect().Y(sD));
	}
	
	public override EvdeFen.Sql.SqlValueExpression GetEnd() {
	  FlexDate sD = new FlexDate();
	  // There is no shift before rebuilding, so the end depends on the current date alone.
	  sD = new FlexDate(sD.GetDayOfYearValue(), 1, 1, 0, 0, 0);
	  return new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME, ((ApiServerConnectionBase)DataConnection).GetSqlDialect().Y(sD));
	}
}
}
