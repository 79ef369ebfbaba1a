/*
 * Inherits SignedDataCodec unchanged and adds a wrapper starting a DataTable data load.
 */
using System.Data;

namespace Ciphers {
  sealed class ExtendedSignedDataCodec : SignedDataCodec {
    public ExtendedSignedDataCodec() {
    }
    internal static void BeginTableLoad<T0>(T0 table, int seedA, char seedB) where T0 : DataTable {
      table.BeginLoadData();
    }
  }
}
