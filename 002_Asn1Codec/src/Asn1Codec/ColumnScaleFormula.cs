using System;
using EvdeFen.Sql;
namespace Asn1Codec{
/// <summary>
/// Formula for updating DECIMAL_DIGITS(int).
/// </summary>
internal sealed class ColumnScaleFormula : IFormula {
/// <summary>
/// Updates the DECIMAL_DIGITS view column.
/// </summary>
/// <param name="args">NumericScale value.</param>
public object Evaluate(Object args) {
int num = StringUtil.ToInt((string)SchemaInfo2.GetColumnValue(args, "NumericScale", 16), -1);
int num2 = StringUtil.ToInt((string)SchemaInfo2.GetColumnValue(args, "DataType", 16), -1);
Object obj;
// A missing scale yields null, so DECIMAL_DIGITS stays empty rather than showing -1.
bool flag = num <= -1;
if (flag)
{
obj = null;
}
else
{
int num3 = num2;
switch (num3)
{
// Same type codes as NumericScaleFormula, so the two scale columns stay consistent.
case 2: case 7: case 10: case 11: case 12: obj = num; break;
default: obj = null; break;
}
}
return obj;
}
/// <summary>
/// Returns the SqlFormulaColumn instance.
/// </summary>
/// <returns>SqlFormulaColumn instance.</returns>
public SqlFormulaColumn GetColumn() {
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
