namespace Asn1Codec
{
  /// <summary>
  /// Which objects to cache: tables, views, or all.
  /// </summary>
  public enum CacheObjectKind
  {
    Tables,
    Views,
    All,
    // The names the metadata cache's callers use.
    Table = Tables,
    View = Views,
    n = Tables,
    v = Views
  }
}
