namespace Asn1Codec {

sealed partial class HmacMd5 {
  internal sealed class SessionHolder {
    internal OperationIterator sscContext;

    internal SessionHolder() {
    }
  }
}
}
