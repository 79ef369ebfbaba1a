namespace Asn1Codec
{
  /// <summary>
  /// Where a table's columns come from (SqlMetadataHelper.ResolveTableKind): its own script, the
  /// shared column description (sys_tablecolumns), or the shared data script (sys_data).
  /// </summary>
  public enum ResolvedTableKind
  {
    Script,
    TableColumns,
    Data,
    // The name the scripted data access uses.
    m = Script
  }
}
