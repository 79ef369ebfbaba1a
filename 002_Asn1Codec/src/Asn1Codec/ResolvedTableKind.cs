namespace Asn1Codec
{
  /// <summary>
  /// How a table name resolved: to a table, a view, or a derived table.
  /// </summary>
  public enum ResolvedTableKind
  {
    Table,
    View,
    Derived
  }
}
