/*
 * Declares an internal delegate type that runs a query string with a QueryParameterCollection on a
 * connection in a MIRORELContext and returns an IResultSet.
 */
using MelmeTro;
using EvdeFen.Sql;

namespace Asn1Codec
{
  internal delegate IResultSet QueryExecutor(MIRORELContext context, ApiServerConnectionBase connection, string query, QueryParameterCollection cmdParameters);
}
