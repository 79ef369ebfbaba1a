namespace Asn1Codec {
  internal partial class ResultSetAdapter {
    internal sealed class ColumnPosition {
      internal int Index;
      internal EntryList Descriptor;
    }
  }
}
