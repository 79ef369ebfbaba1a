/*
 * Declares an internal contract that resolves a SqlTable and checks access to it for a
 * TableAccessKind.
 */
using EvdeFen.Sql;

namespace Asn1Codec
{
  internal interface SqlCatalogEntry
  {
    EvdeFen.Sql.SqlTable ResolveTable (EvdeFen.Sql.SqlTable table);

    bool CanAccess (EvdeFen.Sql.SqlTable table, TableAccessKind kind);

  }
}
