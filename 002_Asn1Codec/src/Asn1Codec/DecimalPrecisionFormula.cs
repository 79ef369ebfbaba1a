using System;
using EvdeFen.Sql;
namespace Asn1Codec{
/// <summary>
/// Formula for updating the parameter column PRECISION.
/// </summary>
internal sealed partial class DecimalPrecisionFormula : IFormula {
/// <summary>
/// Updates the PRECISION view column.
/// </summary>
/// <param name="args">NumericPrecision value.</param>
public object Evaluate(Object args) {
int num = StringUtil.ToInt((string)SchemaInfo2.GetColumnValue(args, "NumericPrecision", 16), -1);
int num2 = StringUtil.ToInt((string)SchemaInfo2.GetColumnValue(args, "DataType", 16), -1);
Object obj;
// A precision of -1, meaning missing or unparsable, gives null before the type is checked.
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
// Same type codes as NumericPrecisionFormula, so both columns agree for any given row.
case 2: case 7: case 8: case 10: case 11: case 12: case 15: obj = num; break;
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
