namespace EvdeFen.Sql
{
    /// <summary>
    /// A connection to a data source as the SQL engine sees it: its properties, current catalog
    /// and schema, its catalog listings, its SQL functions and its log.
    /// </summary>
    public interface IDataConnection
    {
        string GetCatalogName();

        string GetSchemaName();

        TableInfo[] GetTables(string catalog, string schema, string table);

        TableInfo[] GetViews(string catalog, string schema, string table);

        ColumnInfo[] GetColumns(string catalog, string schema, string table);

        SpInfo[] GetProcedures(string catalog, string schema, string procedure);

        SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure);

        Asn1Codec.TypedList<string> ListConnectionPropertyNames();

        string GetConnectionProperty(string name);

        void SetConnectionProperty(string name, string value);

        IFunctionResolver GetFunctionResolver();

        void RegisterFunction(IFunction function);

        IFunction ResolveFunction(string name);

        ILogger GetLogger();
    }
}
