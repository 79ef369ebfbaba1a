using System;
using EvdeFen.Sql;
namespace Asn1Codec{
/// <summary>
/// Formula for updating RADIX(int).
/// </summary>
internal sealed class FallbackPrecisionFormula : IFormula {
/// <summary>
/// Updates the RADIX view column.
/// </summary>
/// <param name="args">NumericPrecision value.</param>
public object Evaluate(Object args) {
int num = StringUtil.ToInt((string)SchemaInfo2.GetColumnValue(args, "NumericPrecision", 16), -1);
int num2 = StringUtil.ToInt((string)SchemaInfo2.GetColumnValue(args, "DataType", 16), -1);
Object obj;
// Same mapping as DefaultPrecisionFormula: codes 5 and 6 default to 6 and code 17 defaults to 0,
// while other codes give null.
int num3 = num2;
switch (num3)
{
case 5: case 6: obj = num <= -1 ? 6 : num; break;
case 17: obj = num <= -1 ? 0 : num; break;
default: obj = null; break;
}
return obj;
}
/// <summary>
/// Returns the SqlFormulaColumn instance.
/// </summary>
/// <returns>SqlFormulaColumn instance.</returns>
public SqlFormulaColumn GetColumn() {
SqlColumn ret = null;
return(SqlFormulaColumn)(object)ret;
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
