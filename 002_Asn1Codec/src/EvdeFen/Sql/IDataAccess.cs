namespace EvdeFen.Sql
{
    /// <summary>
    /// Access to one data source: connection and transactions, its catalog (catalogs, schemas,
    /// tables, views, columns, indexes, procedures and their parameters) and the queries run on it.
    /// A data access may pass what it cannot do to the next one in its chain.
    /// </summary>
    public interface IDataAccess : IDataNode
    {
        IDataAccess GetNext();

        void SetConnection(IDataConnection connection);

        void Connect();

        void Disconnect();

        void TestConnection();

        void Reset();

        DbOption GetDbOption();

        string[] GetCatalogs();

        SchemaInfo[] GetSchemas(string catalog);

        TableInfo[] GetTables(string catalog, string schema, string table);

        TableInfo[] GetViews(string catalog, string schema, string view);

        ColumnInfo[] GetColumns(string catalog, string schema, string table);

        IndexInfo[] GetIndexes(string catalog, string schema, string table);

        SpInfo[] GetProcedures(string catalog, string schema, string procedure);

        SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure);

        bool GetAutoCommit();

        void SetAutoCommit(bool autoCommit);

        void BeginTransaction();

        void CommitTransaction();

        void RollbackTransaction();

        int GetIsolationLevel();

        void SetIsolationLevel(int level);

        IResultSet PrepareQuery(SQLQuery query);

        IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int behavior);
    }
}
