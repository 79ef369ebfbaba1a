namespace Asn1Codec {
  /// <summary>
  /// Adds nothing to SubjectPublicKeyCoder; it is kept as its own type.
  /// </summary>
  internal sealed partial class KerberosChecker : SubjectPublicKeyCoder {
    public KerberosChecker() {
    }
  }
}
