using System;
using EvdeFen.Sql;
namespace Asn1Codec{
/// <summary>
/// Table type column mapping.
/// </summary>
internal sealed partial class TableTypeFormula : IFormula {
/// <summary>
/// Evaluates the table columns and returns the table type.
/// </summary>
/// <param name="args">Array containing the table columns.</param>
/// <returns>BASE TABLE for tables, otherwise the TableType value.</returns>
public object Evaluate(Object args) {
// The TableType value is cast to string, so a non-string value in that column throws here rather
// than falling through.
object obj = (string)SchemaInfo2.GetColumnValue(args, "TableType", 16);
Object obj2;
// Only an exact match with "TABLE" is renamed to BASE TABLE; every other value, including null, is
// returned unchanged.
bool flag = !StringUtil.AreEqual(obj as string, "TABLE");
if (!flag)
{
obj2 = "BASE TABLE";
}
else
{
obj2 = obj as string;
}
return obj2;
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
