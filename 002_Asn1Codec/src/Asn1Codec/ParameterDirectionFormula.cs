using System;
using EvdeFen.Sql;
namespace Asn1Codec{
/// <summary>
/// Stored procedure parameter column mapping.
/// </summary>
internal sealed class ParameterDirectionFormula : IFormula {
/// <summary>
/// Evaluates the parameter columns and returns the direction name.
/// </summary>
/// <param name="args">Array containing the parameter columns.</param>
/// <returns>Direction name (IN, OUT or INOUT).</returns>
public object Evaluate(Object args) {
// A missing or unparsable Direction becomes -1 and falls to the default case, so it reads as IN.
int num = StringUtil.ToInt((string)SchemaInfo2.GetColumnValue(args, "Direction", 16), -1);
Object obj;
// Codes 0 and 2 both map to INOUT, and 3 to 5 all map to OUT; any code not listed is treated as
// IN.
switch (num) {
case 0: obj = "INOUT"; break;
case 1: obj = "IN"; break;
case 2: obj = "INOUT"; break;
case 3: obj = "OUT"; break;
case 4: obj = "OUT"; break;
case 5: obj = "OUT"; break;
default: obj = "IN"; break;
}
return obj;
}
/// <summary>
/// Returns the SqlFormulaColumn instance.
/// </summary>
/// <returns>SqlFormulaColumn instance.</returns>
public SqlFormulaColumn GetColumn() {
// Formula objects never supply a column or function; both getters always return null.
ISqlElement ret = null;
return(SqlFormulaColumn)ret;
}
/// <summary>
/// Returns the IFunction instance.
/// </summary>
/// <returns>IFunction instance.</returns>
public IFunction GetFunction() {
object ret = null;
return ret as IFunction;
}
}
}
