/*
 * Supplies the NEXT_N_YEARS start and end DATETIME SQL values. Each calls AddMicroseconds on the
 * current FlexDate, then rebuilds it from its day-of-year value with 1, 1 and zeros. The class
 * also nests TableScope, a holder type that has only fields.
 */
using MelmeTro;
using System.Web;
using System.Timers;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Net.Sockets;
using EvdeFen.Sql;

namespace Asn1Codec
{
internal sealed class NextYearsRange : DateLiteralHandler {
	public NextYearsRange(ApiServerConnectionBase CS) : base(CS)
	{}
	public override string GetLiteral() {return "NEXT_N_YEARS";}
	
	public override EvdeFen.Sql.SqlValueExpression GetStart() {
		var sD = new FlexDate(); 
		// The start always uses a shift of 1.
		sD.AddMicroseconds(1);
		sD = new FlexDate(sD.GetDayOfYearValue(), 1, 1, 0, 0, 0);
		return new EvdeFen.Sql.SqlValueExpression (EvdeFen.Sql.SqlValueType.DATETIME, ((ApiServerConnectionBase)DataConnection).GetSqlDialect().Y(sD));
	}
	
	public override EvdeFen.Sql.SqlValueExpression GetEnd() {
	  var sD = new FlexDate();
	  // The end uses 1 plus DayOffset, for example 3 when DayOffset is 2.
	  sD.AddMicroseconds(1 + DayOffset);
	  sD = new FlexDate(sD.GetDayOfYearValue(), 1, 1, 0, 0, 0);
	  return new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME, ((ApiServerConnectionBase)DataConnection).GetSqlDialect().Y(sD));
	}
	
	internal sealed class TableScope {
		internal TypedHashtable<string, ColumnInfoCollection> columns;
		internal bool isCached;
		internal EvdeFen.Sql.SqlTable table;
	}
}
}
