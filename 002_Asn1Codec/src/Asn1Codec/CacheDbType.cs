namespace Asn1Codec
{
  /// <summary>
  /// Cache database kinds. None is 0, the default.
  /// </summary>
  public enum CacheDbType
  {
    None,
    SqlServer,
    MySql,
    Oracle,
    SQLite,
    PostgreSql,
    Other,
    Redshift
  }
}
