using System;
using EvdeFen.Sql;
namespace Asn1Codec{
/// <summary>
/// Stored procedure parameter column mapping.
/// </summary>
internal sealed class NumericScaleFormula : IFormula {
/// <summary>
/// Evaluates INFORMATION_SCHEMA.PARAMETERS columns and returns the value.
/// </summary>
/// <param name="args">Array containing INFORMATION_SCHEMA.PARAMETERS columns.</param>
/// <returns>NumericScale value for numeric data types, otherwise null.</returns>
public object Evaluate(Object args) {
int num = StringUtil.ToInt((string)SchemaInfo2.GetColumnValue(args, "NumericScale", 16), -1);
int num2 = StringUtil.ToInt((string)SchemaInfo2.GetColumnValue(args, "DataType", 16), -1);
Object obj;
// A missing or unparsable scale parses to -1 and yields null for every type.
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
// This list is the precision list without codes 8 and 15, so those types get a precision but never
// a scale.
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
object ret = null;
return ret as SqlFormulaColumn;
}
/// <summary>
/// Returns the IFunction instance.
/// </summary>
/// <returns>IFunction instance.</returns>
public IFunction GetFunction() {
object ret = null;
return(IFunction)ret;
}
}
}
