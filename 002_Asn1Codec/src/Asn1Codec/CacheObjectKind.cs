namespace Asn1Codec
{
  /// <summary>
  /// Which objects to cache: tables, views, all, or procedures.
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
    v = Views,
    Procedures = 3,
    i = Procedures
  }
}
