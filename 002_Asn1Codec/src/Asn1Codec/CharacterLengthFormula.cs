using System;
using EvdeFen.Sql;
namespace Asn1Codec{
/// <summary>
/// Formula for updating LENGTH.
/// </summary>
internal sealed class CharacterLengthFormula : IFormula {
/// <summary>
/// Updates the LENGTH view column.
/// </summary>
/// <param name="args">Length value.</param>
public object Evaluate(Object args) {
// There is no -1 guard here, so a missing Length on code 1 or 16 is returned as -1, not null.
int num = StringUtil.ToInt((string)SchemaInfo2.GetColumnValue(args, "Length", 16), -1);
int num2 = StringUtil.ToInt((string)SchemaInfo2.GetColumnValue(args, "DataType", 16), -1);
Object obj;
int num3 = num2;
switch (num3)
{
// Length is reported only for data type codes 1 and 16; other codes give null.
case 1: case 16: obj = num; break;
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
return(IFunction)ret;
}
}
}
