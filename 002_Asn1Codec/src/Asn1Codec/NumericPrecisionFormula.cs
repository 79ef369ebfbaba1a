using System;
using EvdeFen.Sql;
namespace Asn1Codec{
/// <summary>
/// Stored procedure parameter column mapping.
/// </summary>
internal sealed class NumericPrecisionFormula : IFormula {
/// <summary>
/// Evaluates INFORMATION_SCHEMA.PARAMETERS columns and returns the value.
/// </summary>
/// <param name="args">Array containing INFORMATION_SCHEMA.PARAMETERS columns.</param>
/// <returns>NumericPrecision value for numeric data types, otherwise null.</returns>
public object Evaluate(Object args) {
int num = StringUtil.ToInt((string)SchemaInfo2.GetColumnValue(args, "NumericPrecision", 16), -1);
int num2 = StringUtil.ToInt((string)SchemaInfo2.GetColumnValue(args, "DataType", 16), -1);
Object obj;
// A missing or unparsable precision parses to -1 and yields null whatever the data type.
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
// Precision is reported only for these data type codes; every other code yields null even when a
// precision is present.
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
object ret = null;
return(SqlFormulaColumn)ret;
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
