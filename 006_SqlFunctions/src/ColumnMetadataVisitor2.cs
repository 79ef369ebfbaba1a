/*
 * Fills metadata for a query's columns in visit order. The i-th visited SqlColumn takes the i-th
 * ColumnDefinition, so there must be no more visited columns than definitions. Other node kinds
 * are ignored.
 */
using System;
using EvdeFen.Sql;
namespace SqlFunctions
{
internal sealed class ColumnMetadataVisitor2 : ISqlQueryVisitor
{
private int index;
private ColumnDefinition[] columns;
private CacheDataConnection connection;
public ColumnMetadataVisitor2(CacheDataConnection c, ColumnDefinition[] e)
{
connection = c; columns = e; index = 0;
}
public void Visit(SqlStatement c)
{
}
public void Visit(SqlColumn c)
{
// SchemaHelper2 derives lengths and the SQL type name from the definition's Precision. The
// definition's own Formula is checked last, so it overrides a formula built from a
// SqlFormulaColumn. A constant is evaluated now but flagged for evaluation only when the
// definition has no Formula.
Int32[] e = SchemaHelper2.GetColumnLengths(this.columns[index].Precision, "0", "0"); SqlColumnMeta g = new SqlColumnMeta(new ColumnInfo(-1, "", "", "", "", columns[index].Name, this.columns[index].Precision, e[0], e[1], e[2], SchemaHelper2.ToSqlTypeName(this.columns[index].Precision, ""), false, false, false, true, true, false, false, (String) null, (String) null, (Asn1Codec.ObjectHashtable) null)); c.SetMetadata(g); g.EvaluateConstant = false; g.EvaluateFormula = false; g.OriginalName = columns[index].Name; Boolean h = (object) c is SqlConstantColumn; if(h) {g.SqlConstant = c.Evaluate(); g.EvaluateConstant = columns[index].Formula == (null);}h = (object) c is SqlFormulaColumn; if(h) { g.Formula = FormulaBuilder.Create(connection, null, (SqlFormulaColumn) c, null, null, "Disable"); g.EvaluateFormula = true;}h = columns[index].Formula != (null); if(h) {g.Formula = columns[index].Formula; g.EvaluateFormula = true; }index++;
}
public void Visit(SqlConditionNode c)
{
}
public void Visit(SqlTable c)
{
}
}
}
