/*
 * Declares an internal contract over execmodel.IRow values: insert, seek, read the next row, count
 * and clear.
 */
using EvdeFen.Sql;

namespace Asn1Codec
{
  internal interface IRowCache
  {
    void InsertRow (execmodel.IRow row);

    void SeekRow (execmodel.IRow row);

    execmodel.IRow ReadNextRow();

    int GetRowCount();

    void ClearAll();
  }
}
