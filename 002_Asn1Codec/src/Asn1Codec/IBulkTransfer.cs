/*
 * Declares a public single member that writes an IResultSet into a SqlTable under SyncOptions and
 * returns a RunStatus.
 */
using EvdeFen.Sql;
namespace Asn1Codec
{
  public interface IBulkTransfer
  {
    RunStatus Write(EvdeFen.Sql.IResultSet results, EvdeFen.Sql.SqlTable table, SyncOptions options);
  }
}
