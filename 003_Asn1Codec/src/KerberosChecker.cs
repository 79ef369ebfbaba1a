namespace Asn1Codec {
  /// <summary>
  /// Adds nothing to PrivateKeyInfo; it is kept as its own type.
  /// </summary>
  internal sealed class KerberosChecker : PrivateKeyInfo {
    public KerberosChecker() {
    }
  }
}
