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
    Redshift,
    // The names the cache manager uses (cachedbtype Generic, MySQL, SQLServer, Oracle, PostgreSQL).
    a = None,
    w = MySql,
    v = SqlServer,
    o = Oracle,
    l = PostgreSql
  }
}
