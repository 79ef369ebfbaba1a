namespace Asn1Codec {
  /// <summary>
  /// Adds nothing to PrivateKeyInfo; it exists as a distinct type for use in CompositeExtension.
  /// </summary>
  internal sealed class TimeZoneOffsetReader : PrivateKeyInfo {
    public TimeZoneOffsetReader() {
    }
  }
}
