/*
 * Declares a public contract that turns one SQLQuery on a connection into an array of SQLQuery
 * values.
 */
using MelmeTro;

namespace Asn1Codec
{
  public interface IQuerySplitter
  {
    EvdeFen.Sql.SQLQuery[] Split(ApiServerConnectionBase connection, EvdeFen.Sql.SQLQuery query);
  }
}
