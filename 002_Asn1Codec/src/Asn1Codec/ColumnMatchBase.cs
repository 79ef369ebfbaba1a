/*
 * Declares an internal predicate over two SqlColumn values; TableMatchBase declares the same shape
 * for SqlTable.
 */
using EvdeFen.Sql;

namespace Asn1Codec
{
  internal interface ColumnMatchBase
  {
    bool AreColumnsJoinable (EvdeFen.Sql.SqlColumn left, EvdeFen.Sql.SqlColumn right);

  }
}
