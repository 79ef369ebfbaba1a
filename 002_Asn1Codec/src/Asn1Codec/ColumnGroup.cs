/*
 * Pairs a name with column definitions and a count.
 */
using EvdeFen.Sql;
namespace Asn1Codec{
/// <summary>
/// Table representation
/// </summary>
internal sealed class ColumnGroup {
public string Name;
public int Count;
public ColumnDefinition[] Columns;
public ColumnGroup(string pName, ColumnDefinition[] pCols){
Name = pName;
Columns = pCols;
// Throws if pCols is null.
Count = Columns.Length;
}
public ColumnGroup(string pName, ColumnDefinition[] pCols, int pLength){
Name = pName;
Columns = pCols;
// Count need not match the array length.
Count = pLength;
}
}
}
