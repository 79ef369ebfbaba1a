namespace Asn1Codec
{
  /// <summary>
  /// Which objects to cache: tables, views, or all.
  /// </summary>
  public enum CacheObjectKind
  {
    Tables,
    Views,
    All
  }
}
