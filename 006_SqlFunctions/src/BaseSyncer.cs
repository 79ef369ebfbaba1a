using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// Writes a result set into a table of the cache (the bulk transfer of a data access).
    /// </summary>
    internal interface BaseSyncer
    {
        BatchResult ExecuteBulkCopy(IResultSet resultSet, SqlTable table, ExecutionOptions options);
    }
}
