using System;
using EvdeFen.Sql;
namespace Asn1Codec{
/// <summary>
/// Stored procedure parameter column mapping.
/// </summary>
internal sealed class DefaultPrecisionFormula : IFormula {
/// <summary>
/// Evaluates INFORMATION_SCHEMA.PARAMETERS columns and returns the value.
/// </summary>
/// <param name="args">Array containing INFORMATION_SCHEMA.PARAMETERS columns.</param>
/// <returns>NumericPrecision value with a default for date and time types, otherwise null.</returns>
public object Evaluate(Object args) {
int num = StringUtil.ToInt((string)SchemaInfo2.GetColumnValue(args, "NumericPrecision", 16), -1);
int num2 = StringUtil.ToInt((string)SchemaInfo2.GetColumnValue(args, "DataType", 16), -1);
Object obj;
int num3 = num2;
// Unlike the plain precision formula, a missing precision still yields a value here, but only for
// codes 5, 6 and 17.
switch (num3)
{
// Codes 5 and 6 default to 6 when no precision is given, so -1 becomes 6 and 3 stays 3.
case 5: case 6: obj = num <= -1 ? 6 : num; break;
// Code 17 defaults to 0 when no precision is given.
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
return (object)ret as SqlFormulaColumn;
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
