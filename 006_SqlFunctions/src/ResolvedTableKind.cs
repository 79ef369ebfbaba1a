namespace SqlFunctions
{
    /// <summary>
    /// Where a table's columns are described (SqlMetadataHelper.GetColumnSource): the table's own
    /// script file, the shared sys_tablecolumns description, or the data file (sys_data, and every
    /// deleted-rows table).
    /// </summary>
    internal enum ResolvedTableKind
    {
        Script,
        TableColumns,
        Data
    }
}
