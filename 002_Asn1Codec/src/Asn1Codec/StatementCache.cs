/*
 * Declares a public factory contract that builds a BaseDataStatement from a connection, an int
 * command type and query text.
 */
using MelmeTro;
using EvdeFen.Sql;

namespace Asn1Codec
{
  public interface StatementCache
  {
    BaseDataStatement CreateStatement(ApiServerConnectionBase connection, int commandType, string query);
  }
}
