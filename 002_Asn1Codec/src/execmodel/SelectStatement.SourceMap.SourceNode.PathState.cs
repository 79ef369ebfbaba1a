namespace execmodel {
  public partial class SelectStatement {
    public partial class SourceMap {
      public partial class SourceNode {
        internal sealed class PathState {
          internal Asn1Codec.ODataRequestClient Handle;
          internal Asn1Codec.ISessionListener Tag;
        }
      }
    }
  }
}
