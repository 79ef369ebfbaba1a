/*
 * Holds a view column's name, alias, two integers and an optional formula; shorter constructors
 * set Alias to the name and Formula to null.
 */
using EvdeFen.Sql;
namespace Asn1Codec{
/// <summary>
/// View column representation.
/// </summary>
internal sealed class ColumnMapping {
public string Name;
public int Precision;
public int Scale;
public string Alias;
public IFormula Formula;
public ColumnMapping(string pName, int pType, int pSize) : this(pName, pName, pType, pSize) {
}
public ColumnMapping(string pName, string pHeader, int pType, int pSize) : this(pName, pHeader, pType, pSize, null) {
}
public ColumnMapping(string pName, string pHeader, int pType, int pSize, IFormula pFormula){
Name = pName;
// pSize is stored in Scale and pType in Precision.
Scale = pSize;
Precision = pType;
Alias = pHeader;
Formula = pFormula;
}
}
}
