using System.Collections;
using System.Collections.Generic;
using EvdeFen.Sql;
namespace Asn1Codec{
/// <summary>
/// Orders columns by ascending ordinal for sorting view columns.
/// </summary>
internal sealed partial class ColumnOrdinalComparer : IComparer<ColumnInfo> {
/// <summary>
/// Compare columns based on ordinal.
/// </summary>
public int Compare(ColumnInfo x, ColumnInfo y) {
// The result is a plain difference, so ordinals far apart in sign could overflow; for example 2 -
// 5 gives -3, which puts x first.
int num = x.GetOrdinal() - y.GetOrdinal();
return num;
}
}
}
