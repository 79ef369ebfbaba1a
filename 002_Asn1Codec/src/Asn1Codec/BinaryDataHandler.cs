/*
 * Declares a public contract that maps a connection's ColumnInfo, together with an item, to an
 * OutputStream.
 */
using EvdeFen.Sql;

namespace Asn1Codec
{
  public interface BinaryDataHandler
  {
    OutputStream MapColumn(ApiServerConnectionBase connection, EvdeFen.Sql.ColumnInfo column, MelmeTro.MIRORELItem item);
  }
}
