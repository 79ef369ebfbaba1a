using System;
using EvdeFen.Sql;
namespace Asn1Codec{
/// <summary>
/// Formula for updating the column CHARACTER_SET_NAME based on the data type.
/// </summary>
internal sealed class UnicodeTypeNameFormula : IFormula {
/// <summary>
/// Updates the CHARACTER_SET_NAME view column.
/// </summary>
/// <param name="args">An array containing data type enumeration value.</param>
/// <returns>string value.</returns>
public object Evaluate(Object args) {
int num = StringUtil.ToInt((string)SchemaInfo2.GetColumnValue(args, "DataType", 16), -1);
Object obj;
int num2 = num;
// Only data type code 16 gets a character set name, so code 1 rows get null here even though
// CharacterLengthFormula gives them a length.
if (num2 == 16)
{
obj = "UNICODE";
}
else
{
obj = null;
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
return ret as IFunction;
}
}
}
