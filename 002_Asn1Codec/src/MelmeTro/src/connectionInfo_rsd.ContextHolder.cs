namespace MelmeTro.src {
  using Asn1Codec;

  internal sealed partial class connectionInfo_rsd {
    internal sealed class ContextHolder {
      internal DnsResolver Provider;
      internal ContextHolder() {
      }
    }
  }
}
