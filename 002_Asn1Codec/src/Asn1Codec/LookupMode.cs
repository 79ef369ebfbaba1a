namespace Asn1Codec
{
  /// <summary>
  /// Match modes for lookups.
  /// </summary>
  public enum LookupMode
  {
    Exact,
    StartsWith,
    EndsWith,
    Contains,
    Pattern,
    Any
  }
}
