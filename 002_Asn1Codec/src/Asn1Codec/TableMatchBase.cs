/*
 * Declares an internal predicate over two SqlTable values; ColumnMatchBase declares the same shape
 * for columns.
 */
using EvdeFen.Sql;

namespace Asn1Codec
{
  internal interface TableMatchBase
  {
    bool AreTablesJoinable (EvdeFen.Sql.SqlTable left, EvdeFen.Sql.SqlTable right);

  }
}
