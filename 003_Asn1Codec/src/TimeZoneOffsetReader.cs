namespace Asn1Codec {
  /// <summary>
  /// Adds nothing to SubjectPublicKeyCoder; it exists as a distinct type for use in CompositeExtension.
  /// </summary>
  internal sealed class TimeZoneOffsetReader : SubjectPublicKeyCoder {
    public TimeZoneOffsetReader() {
    }
  }
}
