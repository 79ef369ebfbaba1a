/*
 * Holds a column's name, size and alias; the shorter constructor sets Alias to an empty string.
 */
using EvdeFen.Sql;
namespace Asn1Codec{
/// <summary>
/// Table cell
/// </summary>
internal sealed class ColumnDefinition {
public string Name;
public int Size;
public string Alias;
public ColumnDefinition(string pValue, int pMode) : this(pValue, "", pMode) {
}
public ColumnDefinition(string pValue, string pComment, int pMode){
Name = pValue;
Size = pMode;
Alias = pComment;
}
}
}
