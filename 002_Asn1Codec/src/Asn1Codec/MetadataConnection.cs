/*
 * Serves SELECT queries over virtual metadata tables such as sys_tables, sys_tablecolumns,
 * sys_keycolumns, sys_sqlinfo and sys_options by building their rows in memory from the active
 * session, the provider settings and the application configuration. ExecuteQuery lifts catalog,
 * schema, table and column values out of the WHERE clause and stores some of them in instance
 * fields that the row builders read. It then picks a builder by table name and hands the rows and
 * the statement to a PagedResultSet. GetColumns supplies each table's fixed layout; layouts and
 * the sys_sqlinfo and sys_options rows are built once per process into static lists under
 * SyncRoot. SetConnection must supply ActiveSession before queries run.
 */
using EvdeFen.Sql;
using System;

namespace Asn1Codec
{
/// <summary>
/// This class implements the IQueryEvaluation and IDataAccess interfaces, which provide functionality
/// for querying the metadata tables and schema tables.
/// </summary>
public class MetadataConnection : ProxyIDataAccess, IQueryEvaluation
{
  private const int NOT_SUPPORTED = 1;
  private const int NO_FILTER = 2;
  private const int NON_LITERAL_FILTER = 3;
  private const int LITERAL_FILTER = 4;

  /// <summary>
  /// Rows of sys_sqlinfo, built once by BuildDatabasePropertyRows and then shared by every
  /// instance; null until that first build.
  /// </summary>
  private static TypedList<MelmeTro.MIRORELItem> dbProperties;
  /// <summary>
  /// Rows of sys_options, built once by BuildDatabaseConnectionRows from the configured DbOptions
  /// values and shared by every instance; null until that first build.
  /// </summary>
  private static TypedList<MelmeTro.MIRORELItem> dbConnectionValues;
  /// <summary>
  /// These layout lists are each built on the first request for their table, under SyncRoot, and
  /// every later GetColumns call of any instance reuses them as they are.
  /// </summary>
  private static TypedList<ColumnInfo> sysCatalogsColumns;
  private static TypedList<ColumnInfo> sysSchemasColumns;
  private static TypedList<ColumnInfo> sysTablesViewsColumns;
  private static TypedList<ColumnInfo> sysTablesColumns;
  private static TypedList<ColumnInfo> sysViewsColumns;
  private static TypedList<ColumnInfo> sysTableColumnsColumns;
  private static TypedList<ColumnInfo> sysViewColumnsColumns;
  private static TypedList<ColumnInfo> sysProceduresColumns;
  private static TypedList<ColumnInfo> sysProcedureParametersColumns;
  private static TypedList<ColumnInfo> sysKeyColumnsColumns;
  private static TypedList<ColumnInfo> sysConnectionPropsColumns;
  private static TypedList<ColumnInfo> sysSqlInfoColumns;
  private static TypedList<ColumnInfo> sysQueryStatsColumns;
  private static TypedList<ColumnInfo> sysIdentityColumns;
  private static TypedList<ColumnInfo> sysIndexesColumns;
  private static TypedList<ColumnInfo> sysOptionsColumns;
  /// <summary>
  /// Extra sys_tablecolumns columns parsed from DbOptions.CustomizedSysTableColumns; filled only
  /// when that table's layout is first built by GetSysTableColumnsColumns, and null before that.
  /// </summary>
  private static TypedList<ColumnMapping> tableColumnMappings;
  /// <summary>
  /// Extra sys_viewcolumns columns parsed from DbOptions.CustomizedSysViewColumns; filled only when
  /// GetSysViewColumnsColumns first builds that layout, and null before that.
  /// </summary>
  private static TypedList<ColumnMapping> viewColumnMappings;
  /// <summary>
  /// ColumnName value lifted out of the WHERE clause by ExecuteQuery, or null when the query has no
  /// such condition; GetSysTableColumnsRows and GetSysProcedureParametersRows filter on it.
  /// </summary>
  private string columnFilter;
  /// <summary>
  /// Payload holds the TableName value lifted out of the WHERE clause by ExecuteQuery; the table,
  /// view, index and column builders filter on it when it is not null.
  /// </summary>
  private FtpSession.ScratchHolder tableFilter = new FtpSession.ScratchHolder();

  /// <summary>
  /// Starts with no wrapped data access; SetConnection supplies the connection afterwards.
  /// </summary>
  public MetadataConnection()
    : base(null)
  {
  }

  /// <summary>
  /// Stores the connection when it is an API Server connection and passes it on to the base class.
  /// </summary>
  /// <param name="conn">The connection to set.</param>
  public override void SetConnection(IDataConnection conn)
  {
    // Only an API Server connection becomes ActiveSession; any other connection still reaches the
    // base class but leaves ActiveSession as it was, which may be null.
    if (conn is ApiServerConnectionBase)
      ActiveSession = (ApiServerConnectionBase)conn;

    // The base class receives every connection, whatever its type, after ActiveSession has been
    // updated.
    base.SetConnection(conn);
  }

  /// <summary>
  /// This method enable queries on the metadata catalogs.  The simplest way to determine what an
  /// IQueryEvaluation is capable of processing is to use the CanExecute method.
  /// </summary>
  /// <param name="statement">The SQL statement to evaluate for execution support.</param>
  /// <returns>An IQueryEvaluationResult indicating if and how the query can be executed using the
  /// Execute method.</returns>
  public IQueryEvaluationResult CanExecute(SQLQuery statement)
  {
    // Reports partial support for every statement without inspecting it, so nothing is turned away
    // at this stage; ExecuteQuery itself rejects a statement that has no SELECT part.
    return new SqlFunctions.QueryEvaluationResult(ResultInfo.Partial);
  }

  /// <summary>
  /// Gets the connection object that provides the ExecuteSQLNative.
  /// </summary>
  /// <returns>An IDataConnection that represents the data source session.</returns>
  public IDataConnection GetConnection()
  {
    // Returns the stored API Server connection, which stays null until SetConnection has been
    // given one.
    return ActiveSession;
  }

  /// <summary>
  /// Gets the static list of columns in all of the metadata tables.  If a table does not exist, an empty array will
  /// be returned.
  /// </summary>
  /// <param name="catalog">The catalog of the schema table.</param>
  /// <param name="schema">The schema of the schema table.</param>
  /// <param name="table">The name of the schema table.</param>
  /// <returns>Returns an array of column metadata.</returns>
  public override ColumnInfo[] GetColumns(string catalog, string schema, string table)
  {
    ColumnInfoCollection columns;

    // Table names match without regard to case, and both sys_connection_props and
    // sys_connection_properties give the same layout. Since each layout is cached on first build,
    // the catalog, schema and table passed on that first call are the ones stored in the columns
    // for all later callers. sys_indexes and sys_options pass the table name in lower case, and
    // any unknown name gives an empty layout rather than an error.
    if (ByteConverter.EqualsOrdinalIgnoreCase(table, "sys_catalogs"))
      columns = GetSysCatalogsColumns();
    else if (ByteConverter.EqualsOrdinalIgnoreCase(table, "sys_schemas"))
      columns = GetSysSchemaColumns(catalog);
    else if (ByteConverter.EqualsOrdinalIgnoreCase(table, "sys_tables"))
      columns = GetSysTablesColumns(catalog, schema, table);
    else if (ByteConverter.EqualsOrdinalIgnoreCase(table, "sys_views"))
      columns = GetSysViewsColumns(catalog, schema, table);
    else if (ByteConverter.EqualsOrdinalIgnoreCase(table, "sys_tablesviews"))
      columns = GetSysTablesViewsColumns(catalog, schema, table);
    else if (ByteConverter.EqualsOrdinalIgnoreCase(table, "sys_tablecolumns"))
      columns = GetSysTableColumnsColumns(catalog, schema, table);
    else if (ByteConverter.EqualsOrdinalIgnoreCase(table, "sys_viewcolumns"))
      columns = GetSysViewColumnsColumns(catalog, schema, table);
    else if (ByteConverter.EqualsOrdinalIgnoreCase(table, "sys_procedures"))
      columns = GetSysProceduresColumns(catalog, schema, table);
    else if (ByteConverter.EqualsOrdinalIgnoreCase(table, "sys_procedureparameters"))
      columns = GetSysProcedureParametersColumns(catalog, schema, table);
    else if (ByteConverter.EqualsOrdinalIgnoreCase(table, "sys_keycolumns"))
      columns = GetSysKeysColumns(catalog, schema, table);
    else if (ByteConverter.EqualsOrdinalIgnoreCase(table, "sys_connection_props") || ByteConverter.EqualsOrdinalIgnoreCase(table, "sys_connection_properties"))
      columns = GetSysConnPropertiesColumns(catalog, schema, table);
    else if (ByteConverter.EqualsOrdinalIgnoreCase(table, "sys_sqlinfo"))
      columns = GetSysSqlInfoColumns(catalog, schema, table);
    else if (ByteConverter.EqualsOrdinalIgnoreCase(table, "sys_querystats"))
      columns = GetSysQueryStatsColumns(catalog, schema, table);
    else if (ByteConverter.EqualsOrdinalIgnoreCase(table, "sys_identity"))
      columns = GetSysIdentityColumns(catalog, schema, table);
    else if (ByteConverter.EqualsOrdinalIgnoreCase(table, "sys_indexes"))
      columns = GetSysIndexesColumns(catalog, schema, table.ToLower());
    else if (ByteConverter.EqualsOrdinalIgnoreCase(table, "sys_options"))
      columns = GetSysOptionsColumns(catalog, schema, table.ToLower());
    else
      columns = new ColumnInfoCollection(new ColumnInfo[0]);

    // Returns the chosen layout's items as the ColumnInfo array the interface expects.
    return columns.GetItemList();
  }

  /// <summary>
  /// Executes the operation needed to return a result set based on the meta data that is exposed in the internal tables (i.e.
  /// sys_catalogs, sys_schemas, sys_tables, and sys_columns).
  /// </summary>
  /// <param name="statement">The input sql statement this method takes.</param>
  /// <param name="parameters">The input parameters for evaluating the query.</param>
  /// <param name="limit">The maximum number of rows to return in the result set.</param>
  public override EvdeFen.Sql.IResultSet ExecuteQuery(SQLQuery statement, QueryParameterCollection parameters, int limit)
  {
    // The statement arrives already parsed; only its SELECT part is used from here on.
    SqlParser sql = statement.GetQuery();

    // A statement without a SELECT part is rejected with a 400 error before any instance field is
    // changed.
    if (sql.GetSelect() == null)
      throw SqlErrors.CreateExceptionWithDetail(400, ErrorFactory2.Format("Only SELECT queries can be executed on metadata tables.", new object[0]));

    SqlQueryStatement select = sql.GetSelect();

    // CatalogName is only read, so its condition stays in the criteria and still takes part in the
    // later row filtering.
    string catalogName = GetParameter(select, "CatalogName", parameters);
    // SchemaName, TableName and ColumnName are lifted out: their conditions are removed from the
    // criteria and their values kept in ProviderName, tableFilter and columnFilter, which the row
    // builders read. These assignments must come before any builder runs; each query overwrites
    // all three, setting them to null when the condition is absent.
    ProviderName = GetParameterAndRemoveCriteriaPart(select, "SchemaName", parameters, true);
    tableFilter.Payload = GetParameterAndRemoveCriteriaPart(select, "TableName", parameters, true);
    columnFilter = GetParameterAndRemoveCriteriaPart(select, "ColumnName", parameters, true);

    // stringEval stays empty; it serves only as the value the lifted filters are compared with in
    // the next three steps.
    TextBuilder stringEval = new TextBuilder();
    string schemaName, tableName, columnName;

    // Without a lifted SchemaName condition the name is read again without removal. With one, the
    // name passed to the builders is the text of stringEval only if the lifted value compares
    // equal to it, and null otherwise, so the lifted value reaches the builders through
    // ProviderName instead. Table and column names follow the same pattern.
    if (ProviderName == null)
      schemaName = GetParameter(select, "SchemaName", parameters);
    else
      schemaName = !object.Equals(ProviderName, stringEval) ? null : stringEval.ToString();

    if (tableFilter.Payload == null)
      tableName = GetParameter(select, "TableName", parameters);
    else
      tableName = !object.Equals(tableFilter.Payload, stringEval) ? null : stringEval.ToString();

    if (columnFilter == null)
      columnName = GetParameter(select, "ColumnName", parameters);
    else
      columnName = !object.Equals(columnFilter, stringEval) ? null : stringEval.ToString();

    // Only a criteria known without a row (WHERE 1=0) is evaluated here; one that reads columns
    // is left to the query engine, which filters the rows built below.
    object criteriaValue = select.GetCriteria() == null || !select.GetCriteria().IsEvaluatable() ? null : select.GetCriteria().Evaluate();

    // Stays null when the criteria rules out every row, and also when the table name matches no
    // branch; the result set then receives an empty list.
    TypedList<MelmeTro.MIRORELItem> collection = null;

    // Rows are built unless the criteria can be evaluated without a row and yields null or false.
    // A constant criteria yielding SQL null is therefore treated the same as one yielding false,
    // and a criteria that reads columns always lets the builders run.
    if (!(select.GetCriteria() != null && select.GetCriteria().IsEvaluatable() && (criteriaValue == null || object.Equals(criteriaValue, false))))
    {
      // Each branch compares with string Equals, which is case-sensitive, against whatever
      // GetTableName returns, unlike the case-insensitive matching in GetColumns.
      if ("sys_catalogs".Equals(select.GetTableName()))
        collection = GetSysCatalogRows();

      else if ("sys_schemas".Equals(select.GetTableName()))
        collection = GetSysSchemaRows(catalogName);

      else if ("sys_tables".Equals(select.GetTableName()))
        collection = GetSysTableRows(catalogName, schemaName, tableName);

      else if ("sys_views".Equals(select.GetTableName()))
        collection = GetSysViewsRows(catalogName, schemaName, tableName);

      else if ("sys_tablesviews".Equals(select.GetTableName()))
        collection = GetSysTablesViewsRows(catalogName, schemaName, tableName);

      else if ("sys_tablecolumns".Equals(select.GetTableName()))
      {
        // An IsKey condition that converts to true narrows the builder to key columns (mode 3); a
        // missing or false one lists all columns (mode 1). tableColumnMappings is filled only by
        // GetSysTableColumnsColumns, so until that layout has been built once the rows carry no
        // mapped attributes.
        string keyFilter = GetParameter(select, "IsKey", parameters);
        bool keyFilterPresent = StringUtil.ToBoolean(keyFilter, false);
        collection = GetSysTableColumnsRows(catalogName, schemaName, tableName, columnName, keyFilterPresent ? 3 : 1, tableColumnMappings);
      }

      else if ("sys_viewcolumns".Equals(select.GetTableName()))
      {
        // Same as sys_tablecolumns, but with the view mappings that GetSysViewColumnsColumns fills
        // when it first builds its layout.
        string keyFilter = GetParameter(select, "IsKey", parameters);
        bool keyFilterPresent = StringUtil.ToBoolean(keyFilter, false);
        collection = GetSysTableColumnsRows(catalogName, schemaName, tableName, columnName, keyFilterPresent ? 3 : 1, viewColumnMappings);
      }

      else if ("sys_indexes".Equals(select.GetTableName()))
        collection = GetSysIndexesRows(catalogName, schemaName, tableName);

      else if ("sys_procedures".Equals(select.GetTableName()))
      {
        // The procedure branches read catalog and schema again without removal, so these values
        // replace the ones worked out above; the lifted SchemaName in ProviderName still filters
        // the procedures later.
        catalogName = GetParameter(select, "CatalogName", parameters);
        schemaName = GetParameter(select, "SchemaName", parameters);
        string procedure = GetParameter(select, "ProcedureName", parameters);

        // ConnectionTag carries the raw procedure name to GetSysProcedureRows, which filters on
        // it; the name used as the lookup argument is then derived through the same stringEval
        // comparison as the other names.
        this.ConnectionTag = procedure;

        procedure = !object.Equals(this.ConnectionTag, stringEval) ? null : stringEval.ToString();

        collection = GetSysProcedureRows(catalogName, schemaName, procedure);
      }

      else if ("sys_procedureparameters".Equals(select.GetTableName()))
      {
        catalogName = GetParameter(select, "CatalogName", parameters);
        schemaName = GetParameter(select, "SchemaName", parameters);
        string procedure = GetParameter(select, "ProcedureName", parameters);

        // As in the sys_procedures branch, ConnectionTag carries the procedure name;
        // GetSysProcedureParametersRows filters on it and also on columnFilter.
        this.ConnectionTag = procedure;

        procedure = !object.Equals(this.ConnectionTag, stringEval) ? null : stringEval.ToString();

        collection = GetSysProcedureParametersRows(catalogName, schemaName, procedure);
      }

      else if ("sys_keycolumns".Equals(select.GetTableName()))
      {
        // An IsForeignKey condition that converts to true asks for foreign keys only (mode 4);
        // otherwise keys and foreign keys are listed together (mode 2). No mappings are passed, so
        // sys_keycolumns rows never carry customized attributes.
        string isForeignKey = GetParameter(select, "IsForeignKey", parameters);
        bool isFk = StringUtil.ToBoolean(isForeignKey, false);
        collection = GetSysTableColumnsRows(catalogName, schemaName, tableName, columnName, isFk ? 4 : 2, null);
      }

      else if ("sys_connection_props".Equals(select.GetTableName()) ||
               "sys_connection_properties".Equals(select.GetTableName()))
      {
        // The settings metadata gives one entry per known connection property; the loop below
        // fills in the current values from the session.
        PropertyCollection conlist = ProviderSettings.BuildSettingsMetadata();
        // Names of the properties the session holds, used both to decide which settings entries
        // get a Value and as the source of the extra _persist_ rows.
        TypedList<string> list = ActiveSession.ListConnectionPropertyNames();

        for (int i = 0; i < conlist.Count(); i++)
        {
          string propertyName = StringUtil.ToText(conlist.GetAt(i).GetAttr("PropertyName"));

          // These three names are compared without regard to case, and their entries never receive
          // the session value.
          if (ByteConverter.EqualsOrdinalIgnoreCase(propertyName, "RTK") ||
              ByteConverter.EqualsOrdinalIgnoreCase(propertyName, "OAuthClientId") ||
              ByteConverter.EqualsOrdinalIgnoreCase(propertyName, "OAuthClientSecret")) // Don't allow these to be set and viewed
            continue;

          // Only properties the session holds get a Value; the other entries keep whatever the
          // settings metadata gave them.
          if (list.Contains(propertyName))
            conlist.GetAt(i).SetAttr("Value", ActiveSession.GetConnectionProperty(propertyName));
        }

        // Add startup connection properties.

        for (int i = 0; i < list.GetCount(); i++)
        {
          string n = list.Get(i);

          // Only startup properties whose names begin with "_persist_" are added as session rows.
          // The check below ignores case, so every casing of these names is skipped.
          if (n.StartsWith("_persist_"))
          {
            if (n.IndexOf("rtk", StringComparison.OrdinalIgnoreCase) >= 0 || n.IndexOf("oauthclientid", StringComparison.OrdinalIgnoreCase) >= 0 || n.IndexOf("oauthclientsecret", StringComparison.OrdinalIgnoreCase) >= 0) // Don't allow these to be set and viewed
              continue;

            // Each value below lines up with one entry of PropertyCollection.AttributeNames, so
            // the order of the adds must follow that list; the name is added both first and last.
            TypedList<string> r = new TypedList<string>();

            // Name
            r.Add(n);

            // Description
            r.Add("This is a session property, used to save information about this connection.");

            // Type
            r.Add("string");

            // Values
            r.Add("");

            // Default
            r.Add("");

            // Category
            r.Add("Session");

            // Required
            r.Add("false");

            // Value
            r.Add(ActiveSession.GetConnectionProperty(n));

            // Is Session Property
            r.Add("True");

            // Name
            r.Add(n);

            conlist.SetAttributes(r.ToArray(), PropertyCollection.AttributeNames);
          }
        }

        // Sorting comes after the _persist_ entries are added, so they are ordered together with
        // the entries from the settings metadata.
        conlist.Sort();

        collection = conlist.GetItemList();
      }
      else if ("sys_sqlinfo".Equals(select.GetTableName()))
      {
        // sys_sqlinfo applies a single comparison from the WHERE clause while building its rows;
        // see BuildResults.
        collection = BuildResults(select.GetCriteria());
      }
      else if ("sys_querystats".Equals(select.GetTableName()))
      {
        // Both values are read without removal and may be null; FindEntries then receives null for
        // that filter.
        string idFilter = GetParameter(select, "Id", parameters);
        string connIdFilter = GetParameter(select, "ConnectionId", parameters);

        collection = GetSysQueryStatsRows(connIdFilter, idFilter);
      }
      else if ("sys_identity".Equals(select.GetTableName()))
      {
        collection = GetSysIdentityRows();
      }
      else if ("sys_options".Equals(select.GetTableName()))
      {
        // sys_options is filtered the same way as sys_sqlinfo, but over its own rows.
        collection = BuildResultConnection(select.GetCriteria());
      }
    }

    // Maps the queried table name to its column layout for the formula registry and the column
    // resolver below.
    TypedHashtable<string, ColumnInfoCollection> tmap = new TypedHashtable<string, ColumnInfoCollection>();
    SqlTable tbl = select.GetTable();

    // Column resolution runs only when the FROM clause names a table; the layout comes from
    // GetColumns, so an unknown name resolves against an empty layout.
    if (tbl != null && !StringUtil.IsNullOrEmpty(tbl.GetName()))
    {
      ColumnInfo[] columns = GetColumns(tbl.GetCatalog(), tbl.GetSchema(), tbl.GetName());

      if (!StringUtil.IsNullOrEmpty(select.GetTableName()))
        tmap.Put(select.GetTableName(), new ColumnInfoCollection(columns));

      // The registry is resolved against tmap before it is handed to the resolver that visits the
      // SELECT.
      FormulaRegistry registry = new FormulaRegistry(ActiveSession);
      registry.ResolveParser(sql, tmap);

      ColumnMetadataResolver resolver = new ColumnMetadataResolver(ActiveSession, registry, tbl.GetCatalog(), tbl.GetSchema(), tbl.GetName(), tmap);
      select.Accept(resolver);
    }

    // A null collection becomes an empty list, so the result set is always given a list to page
    // over, together with the statement and the owning statement found by GetParentStatement.
    PagedResultSet rs = new PagedResultSet(collection == null ? new TypedList<MelmeTro.MIRORELItem>() : collection, select, ActiveSession, GetParentStatement());

    return rs;
  }

  /// <summary>
  /// Builds the rows of sys_catalogs.
  /// </summary>
  private TypedList<MelmeTro.MIRORELItem> GetSysCatalogRows()
  {
    string[] catalogs = null;

    try
    {
      // Any failure from the session is rethrown as an MIRORELException with the original error text.
      // A null result gives an empty table.
      catalogs = ActiveSession.GetCatalogNames();
    }
    catch (Exception ex)
    {
      throw new MelmeTro.MIRORELException("GetSchemas", StringUtil.ErrorText(ex));
    }

    TypedList<MelmeTro.MIRORELItem> rows = new TypedList<MelmeTro.MIRORELItem>();

    if (catalogs != null)
    {
      for (int i = 0; i < catalogs.Length; i++)
      {
        // Each catalog name becomes a row with only CatalogName set.
        MelmeTro.MIRORELItem row = RowFactory.Create();
        row.SetAttr("CatalogName", catalogs[i]);
        rows.Add(row);
      }
    }

    return rows;
  }

  /// <summary>
  /// Builds the rows of sys_schemas.
  /// </summary>
  private TypedList<MelmeTro.MIRORELItem> GetSysSchemaRows(string catalog)
  {
    SchemaInfo[] schemas = null;

    try
    {
      // Session failures are rethrown as an MIRORELException carrying the error text, and a null
      // array gives an empty list.
      schemas = ActiveSession.GetSchemas2(catalog);
    }
    catch (Exception ex)
    {
      throw new MelmeTro.MIRORELException("GetCatalogs", StringUtil.ErrorText(ex));
    }

    TypedList<MelmeTro.MIRORELItem> rows = new TypedList<MelmeTro.MIRORELItem>();

    if (schemas != null)
    {
      for (int i = 0; i < schemas.Length; i++)
      {
        SchemaInfo info = schemas[i];
        MelmeTro.MIRORELItem row = RowFactory.Create();
        row.SetAttr("CatalogName", info.GetCatalogName());
        row.SetAttr("SchemaName", info.GetSchemaName());
        rows.Add(row);
      }
    }

    return rows;
  }

  /// <summary>
  /// Builds the rows of sys_tables.
  /// </summary>
  private TypedList<MelmeTro.MIRORELItem> GetSysTableRows(string catalog, string schema, string table)
  {
    // The lookup gets the names worked out in ExecuteQuery; the lifted schema and table filters
    // are then applied to the result as a second step, so either source can narrow the list.
    TableInfoCollection tables = ActiveSession.FindTables(catalog, schema, table);

    if (ProviderName != null)
      tables.Filter(5, ProviderName, "SchemaName");

    if (tableFilter.Payload != null)
      tables.Filter(5, tableFilter.Payload, "TableName");

    TypedList<MelmeTro.MIRORELItem> rows = new TypedList<MelmeTro.MIRORELItem>();

    // One row per remaining table, with the table's remark exposed as Description.
    for (int i = 0; i < tables.Count(); i++)
    {
      MelmeTro.MIRORELItem row = RowFactory.Create();
      TableInfo info = tables.GetTableByIndex(i);
      row.SetAttr("CatalogName", info.GetCatalogName());
      row.SetAttr("SchemaName", info.GetSchemaName());
      row.SetAttr("TableName", info.GetTableName());
      row.SetAttr("TableType", info.GetTableType());
      row.SetAttr("Description", info.GetRemark());
      rows.Add(row);
    }

    return rows;
  }

  /// <summary>
  /// Builds the rows of sys_identity from the items of the active session.
  /// </summary>
  private TypedList<MelmeTro.MIRORELItem> GetSysIdentityRows()
  {
    // Reads whatever GetActiveSession returns; when that is null, or has no items, the table is
    // empty.
    ResultSetWrapper active = ActiveSession.GetActiveSession();
    TypedList<MelmeTro.MIRORELItem> rows = new TypedList<MelmeTro.MIRORELItem>();

    if (active != null)
    {
      // Id is read from the table's first key column when one is found, and from an attribute
      // named Id otherwise. For example, with key column OrderID each row's Id is the item's
      // OrderID value.
      string keyColumn = GetKeyColumnName(active.GetTable());
      TypedList<MelmeTro.MIRORELItem> items = active.GetItems();

      if (items != null)
      {
        using (TypedEnumerator<MelmeTro.MIRORELItem> it = items.GetTypedEnumerator())
        {
          while (it.MoveNext())
          {
            MelmeTro.MIRORELItem item = it.Current;
            MelmeTro.MIRORELItem row = RowFactory.Create();
            row.SetAttr("Id", item.GetAttr(StringUtil.IsNullOrEmpty(keyColumn) ? "Id" : keyColumn));
            row.SetAttr("Batch", item.GetAttr("Batch"));
            row.SetAttr("Operation", item.GetAttr("Operation"));
            row.SetAttr("Message", item.GetAttr("Message"));
            rows.Add(row);
          }
        }
      }
    }

    return rows;
  }

  /// <summary>
  /// Builds the rows of sys_indexes.
  /// </summary>
  private TypedList<MelmeTro.MIRORELItem> GetSysIndexesRows(string catalog, string schema, string table)
  {
    // Index lookup and the two lifted filters work as in GetSysTableRows.
    IndexInfoCollection indexes = ActiveSession.FindIndexes(catalog, schema, table);

    if (ProviderName != null)
      indexes.Filter(5, ProviderName, "SchemaName");

    if (tableFilter.Payload != null)
      indexes.Filter(5, tableFilter.Payload, "TableName");

    TypedList<MelmeTro.MIRORELItem> rows = new TypedList<MelmeTro.MIRORELItem>();

    for (int i = 0; i < indexes.Count(); i++)
    {
      IndexInfo info = indexes.IndexAt(i);
      MelmeTro.MIRORELItem row = RowFactory.Create();
      row.SetAttr("CatalogName", info.GetCatalogName());
      row.SetAttr("SchemaName", info.GetSchemaName());
      row.SetAttr("TableName", info.GetTableName());
      row.SetAttr("IndexName", info.GetIndexName());
      row.SetAttr("ColumnName", info.GetColumnName());
      // Non-string values are stored as their text form by concatenating with an empty string.
      row.SetAttr("IsUnique", info.GetIsUnique() + "");
      row.SetAttr("IsPrimary", info.GetIsprimary() + "");
      row.SetAttr("Type", info.GetType() + "");
      row.SetAttr("SortOrder", info.GetSortOrder());
      row.SetAttr("OrdinalPosition", info.GetOrdinal() + "");
      rows.Add(row);
    }

    return rows;
  }

  /// <summary>
  /// Returns the name of the first key column of the table, or an empty string.
  /// </summary>
  private string GetKeyColumnName(SqlTable table)
  {
    string name = "";

    // Any exception from the session lookup is swallowed, so a failing lookup reads the same as a
    // table without a key column, and the caller falls back to Id.
    try
    {
      if (table != null)
      {
        // Columns are scanned in order and the first flagged as key wins; later columns of a
        // composite key are ignored.
        ColumnInfo[] columns = ActiveSession.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());

        for (int i = 0; i < columns.Length; i++)
        {
          if (columns[i].GetIsKey())
          {
            name = columns[i].GetColumnName();
            break;
          }
        }
      }
    }
    catch (Exception)
    {
    }

    return name;
  }

  /// <summary>
  /// Builds the rows of sys_views.
  /// </summary>
  private TypedList<MelmeTro.MIRORELItem> GetSysViewsRows(string catalog, string schema, string table)
  {
    // Views are looked up and filtered like tables; each row also gets IsUpdateable with VIEW
    // given as the type, so a view counts as not updateable unless its extra info says otherwise.
    TableInfoCollection views = ActiveSession.FindViews(catalog, schema, table);

    if (ProviderName != null)
      views.Filter(5, ProviderName, "SchemaName");

    if (tableFilter.Payload != null)
      views.Filter(5, tableFilter.Payload, "TableName");

    TypedList<MelmeTro.MIRORELItem> rows = new TypedList<MelmeTro.MIRORELItem>();

    for (int i = 0; i < views.Count(); i++)
    {
      MelmeTro.MIRORELItem row = RowFactory.Create();
      TableInfo info = views.GetTableByIndex(i);
      row.SetAttr("CatalogName", info.GetCatalogName());
      row.SetAttr("SchemaName", info.GetSchemaName());
      row.SetAttr("TableName", info.GetTableName());
      row.SetAttr("TableType", info.GetTableType());
      row.SetAttr("Description", info.GetRemark());
      row.SetAttr("IsUpdateable", IsUpdateable(info, "VIEW"));
      rows.Add(row);
    }

    return rows;
  }

  /// <summary>
  /// Builds the rows of sys_tablesviews, skipping duplicate entries.
  /// </summary>
  private TypedList<MelmeTro.MIRORELItem> GetSysTablesViewsRows(string catalog, string schema, string table)
  {
    // FindAllTables returns tables and views together, which are then filtered as in
    // GetSysTableRows.
    TableInfoCollection tables = ActiveSession.FindAllTables(catalog, schema, table);

    if (ProviderName != null)
      tables.Filter(5, ProviderName, "SchemaName");

    if (tableFilter.Payload != null)
      tables.Filter(5, tableFilter.Payload, "TableName");

    // Sorting is on unless the SortTables option is configured as false.
    if (AppConfig.ConfigReader.GetConfigAsBoolean(DbOptions.SortTables, true))
      tables.Sort();

    // Remembers which TableInfo objects already produced a row; Contains uses TableInfo's own
    // equality, so entries it treats as equal give one row, the first in list order.
    TypedList<TableInfo> added = new TypedList<TableInfo>();
    TypedList<MelmeTro.MIRORELItem> rows = new TypedList<MelmeTro.MIRORELItem>();

    for (int i = 0; i < tables.Count(); i++)
    {
      MelmeTro.MIRORELItem row = RowFactory.Create();
      TableInfo info = tables.GetTableByIndex(i);

      if (!added.Contains(info))
      {
        row.SetAttr("CatalogName", info.GetCatalogName());
        row.SetAttr("SchemaName", info.GetSchemaName());
        row.SetAttr("TableName", info.GetTableName());
        row.SetAttr("TableType", info.GetTableType());
        row.SetAttr("Description", info.GetRemark());
        // Passing no type makes IsUpdateable use the entry's own table type, so views default to
        // not updateable and tables to updateable.
        row.SetAttr("IsUpdateable", IsUpdateable(info, null));
        rows.Add(row);
        added.Add(info);
      }
    }

    return rows;
  }

  /// <summary>
  /// Builds the rows of sys_tablecolumns, sys_viewcolumns and sys_keycolumns.  Mode 1 returns all columns,
  /// mode 3 only key columns, mode 2 key columns and foreign keys, mode 4 only foreign keys.
  /// </summary>
  private TypedList<MelmeTro.MIRORELItem> GetSysTableColumnsRows(string catalog, string schema, string table, string column, int mode, TypedList<ColumnMapping> mappings)
  {
    // Modes below 2 list every column; modes 2 to 4 start from the primary key lookup, cast to
    // ColumnInfoCollection so the same loop handles both sources.
    ColumnInfoCollection columns;

    if (mode < 2)
      columns = ActiveSession.FindColumns(catalog, schema, table);
    else
      columns = (ColumnInfoCollection)ActiveSession.FindPrimaryKeys(catalog, schema, table);

    // All three lifted filters apply here, including the column filter from ExecuteQuery.
    if (ProviderName != null)
      columns.Filter(5, ProviderName, "SchemaName");

    if (tableFilter.Payload != null)
      columns.Filter(5, tableFilter.Payload, "TableName");

    if (columnFilter != null)
      columns.Filter(5, columnFilter, "ColumnName");

    // The PseudoColumns connection property selects which pseudo columns of this table are shown.
    string pseudoColumnsValue = ActiveSession.GetConnectionProperty("PseudoColumns");
    TypedList<ChunkWriter> pseudoColumns = SqlMetadataHelper.FilterPseudoColumns(pseudoColumnsValue, table);
    TypedList<MelmeTro.MIRORELItem> rows = new TypedList<MelmeTro.MIRORELItem>();

    for (int i = 0; i < columns.Count(); i++)
    {
      MelmeTro.MIRORELItem row = RowFactory.Create();
      ColumnInfo info = columns.ColumnAt(i);
      bool isPseudoColumn = StringUtil.ToBoolean(info.GetExtraInfo("IsPseudoColumn"), false);

      // A column flagged IsPseudoColumn in its extra info is skipped unless it is active for this
      // table; ordinary columns always pass this test.
      if (isPseudoColumn && !SqlMetadataHelper.HasActivePseudoColumn(pseudoColumns, info.GetColumnName()))
        continue;

      // Mode 3 keeps key columns only and mode 4 only entries for which HasValueAt is true; modes
      // 1 and 2 keep every entry.
      if (mode == 3)
      {
        if (!columns.IsKeyAt(i))
          continue;
      }
      else if (mode == 4)
      {
        if (!columns.HasValueAt(i))
          continue;
      }

      // An explicit column name must match exactly, including case; null means no restriction.
      if (column != null && !column.Equals(columns.ColumnNameAt(i)))
        continue;

      row.SetAttr("CatalogName", info.GetCatalogName());
      row.SetAttr("SchemaName", info.GetSchemaName());
      row.SetAttr("TableName", info.GetTableName());
      row.SetAttr("ColumnName", info.GetColumnName());
      row.SetAttr("DataType", info.GetDataType() + "");
      row.SetAttr("DataTypeName", info.GetDataTypeName());

      // Size, scale and precision values of -1 or below are left unset instead of being written as
      // negative text.
      if (info.GetColumnSize() > -1)
        row.SetAttr("Length", info.GetColumnSize() + "");

      if (info.GetScale() > -1)
        row.SetAttr("NumericScale", info.GetScale() + "");

      row.SetAttr("IsNullable", info.GetIsNullable() + "");
      row.SetAttr("Description", info.GetDescription());
      row.SetAttr("Ordinal", info.GetOrdinal() + "");
      row.SetAttr("IsAutoIncrement", info.GetIsAutoIncrement() + "");
      row.SetAttr("IsGeneratedColumn", info.GetIsDbGenerated() + "");
      row.SetAttr("IsReadOnly", info.GetIsReadonly() + "");
      row.SetAttr("IsKey", info.GetIsKey() + "");

      if (info.GetPrecision() > -1)
        row.SetAttr("NumericPrecision", info.GetPrecision() + "");

      // Each mapping copies one extra-info value of the column into a row attribute named after
      // the mapping, matching the extra columns AddTableColumnsColumns appends to the layout.
      if (mappings != null)
      {
        using (TypedEnumerator<ColumnMapping> it = mappings.GetTypedEnumerator())
        {
          while (it.MoveNext())
          {
            ColumnMapping mapping = it.Current;
            row.SetAttr(mapping.ColumnName, info.GetExtraInfo(mapping.InfoKey));
          }
        }
      }

      row.SetAttr("IsHidden", info.GetIsHidden() + "");

      // Mode 3 rows come only from key columns, so both flags are fixed here, after the general
      // IsKey value was written above.
      if (mode == 3)
      {
        row.SetAttr("IsKey", "true");
        row.SetAttr("IsForeignKey", "false");
      }

      // Modes 2 and 4 never add the column row itself, except for a key column in mode 2; every
      // other row comes from the per-reference rows below. A non-key column without a reference
      // therefore produces no row.
      if (mode == 4 || mode == 2)
      {
        if (mode == 2 && info.GetIsKey())
        {
          row.SetAttr("IsForeignKey", "false");
          rows.Add(row);
        }

        // The reference text is wrapped in parentheses so that a comma-separated list parses as
        // one expression list. For example t.c becomes (t.c), a single column, while a = t.c1, b =
        // t.c2 parses as a list of two comparisons, each giving one row.
        string reference = info.GetReference();

        if (!StringUtil.IsNullOrEmpty(reference))
        {
          reference = "(" + reference + ")";
          SqlExpression parsed;

          // Any parse failure is reported as an invalid reference without the parser's own
          // message.
          try
          {
            SqlTokenizer tokenizer = new SqlTokenizer(reference);
            SqlSelectStatement referenceStatement = new SqlSelectStatement((Dialect)null);
            parsed = IntParser.ParseExpression(tokenizer, referenceStatement);
          }
          catch (Exception)
          {
            throw new MelmeTro.MIRORELException("ParseReference", ErrorFactory2.Format("Reference value is invalid.", new object[0]));
          }

          SqlExpressionList list;

          // A single parsed expression is wrapped in a one-item list so the loop below handles
          // both shapes alike.
          if (parsed is SqlExpressionList)
            list = (SqlExpressionList)parsed;
          else
            list = new SqlExpressionList(new SqlExpression[] { parsed });

          SqlExpression[] exprs = list.GetExprList();

          for (int k = 0; k < exprs.Length; k++)
          {
            SqlExpression expr = exprs[k];
            MelmeTro.MIRORELItem keyRow = RowFactory.Copy(row);
            // Parts the expression does not supply stay empty, such as the foreign key name for a
            // bare column reference.
            string foreignKeyName = "";
            string refCatalog = "";
            string refSchema = "";
            string refTable = "";
            string refColumn = "";

            // In name = table.column form the left column names the foreign key and the right
            // column gives the referenced table and column; any other left or right side leaves
            // those parts empty.
            if (expr is SqlCriteria)
            {
              object left = ((SqlCriteria)expr).GetLeft();

              if (left is SqlGeneralColumn)
                foreignKeyName = ((SqlGeneralColumn)left).GetColumnName();

              object right = ((SqlCriteria)expr).GetRight();

              if (right is SqlGeneralColumn)
              {
                SqlGeneralColumn refCol = (SqlGeneralColumn)right;
                SqlTable refTbl = refCol.GetTable();

                // A referenced column without a table is rejected as an invalid reference.
                if (refTbl == null)
                  throw new MelmeTro.MIRORELException("ParseReference", ErrorFactory2.Format("Reference value is invalid.", new object[0]));

                refCatalog = refTbl.GetCatalog();
                refSchema = refTbl.GetSchema();
                refTable = refCol.GetTableName();
                refColumn = refCol.GetColumnName();
              }
            }
            else if (expr is SqlGeneralColumn)
            {
              // A bare table.column reference supplies only the referenced parts, so the foreign
              // key name is generated afterwards.
              SqlTable refTbl = ((SqlGeneralColumn)expr).GetTable();

              if (refTbl == null)
                throw new MelmeTro.MIRORELException("ParseReference", ErrorFactory2.Format("Reference value is invalid.", new object[0]));

              refCatalog = refTbl.GetCatalog();
              refSchema = refTbl.GetSchema();
              refTable = ((SqlGeneralColumn)expr).GetTableName();
              refColumn = ((SqlGeneralColumn)expr).GetColumnName();
            }

            // With no name from the reference, FKNAME builds one from this column and the
            // referenced parts.
            if (StringUtil.IsNullOrEmpty(foreignKeyName))
              foreignKeyName = FKNAME(info, refCatalog, refSchema, refTable, refColumn);

            keyRow.SetAttr("IsKey", "false");
            keyRow.SetAttr("IsForeignKey", "true");
            // The primary key name is generated from the referenced parts alone.
            keyRow.SetAttr("PrimaryKeyName", KEYNAME(refCatalog, refSchema, refTable, refColumn));
            keyRow.SetAttr("ForeignKeyName", foreignKeyName);
            // A null referenced catalog or schema falls back to the session's current one; an
            // empty string is kept as it is.
            keyRow.SetAttr("ReferencedCatalogName", refCatalog != null ? refCatalog : ActiveSession.GetCatalogName());
            keyRow.SetAttr("ReferencedSchemaName", refSchema != null ? refSchema : ActiveSession.GetSchemaName());
            keyRow.SetAttr("ReferencedTableName", refTable);
            keyRow.SetAttr("ReferencedColumnName", refColumn);
            rows.Add(keyRow);
          }
        }
      }
      else
      {
        // Modes 1 and 3 add the column row directly.
        rows.Add(row);
      }
    }

    return rows;
  }

  /// <summary>
  /// Builds the rows of sys_procedures.
  /// </summary>
  private TypedList<MelmeTro.MIRORELItem> GetSysProcedureRows(string catalog, string schema, string procedure)
  {
    // The lookup gets the names from ExecuteQuery; the lifted schema in ProviderName and the
    // procedure name in ConnectionTag are applied afterwards as filters.
    AuthResult procedures = ActiveSession.FindProcedures(catalog, schema, procedure);

    if (ProviderName != null)
      procedures.Filter(5, ProviderName, "SchemaName");

    if (this.ConnectionTag != null)
      procedures.Filter(5, this.ConnectionTag, "ProcedureName");

    TypedList<MelmeTro.MIRORELItem> rows = new TypedList<MelmeTro.MIRORELItem>();

    for (int i = 0; i < procedures.Count(); i++)
    {
      MelmeTro.MIRORELItem row = RowFactory.Create();
      SpInfo info = procedures.ProcedureAt(i);
      row.SetAttr("CatalogName", info.GetCatalogName());
      row.SetAttr("SchemaName", info.GetSchemaName());
      row.SetAttr("ProcedureName", info.GetProcedureName());
      row.SetAttr("Description", info.GetDescription());
      rows.Add(row);
    }

    return rows;
  }

  /// <summary>
  /// Builds the rows of sys_procedureparameters.
  /// </summary>
  private TypedList<MelmeTro.MIRORELItem> GetSysProcedureParametersRows(string catalog, string schema, string procedure)
  {
    IParameterRows parameters = ActiveSession.FindProcedureParameters(catalog, schema, procedure);

    if (ProviderName != null)
      parameters.Filter(5, ProviderName, "SchemaName");

    if (this.ConnectionTag != null)
      parameters.Filter(5, this.ConnectionTag, "ProcedureName");

    // columnFilter here narrows by parameter name, which the rows expose as ColumnName.
    if (columnFilter != null)
      parameters.Filter(5, columnFilter, "ColumnName");

    TypedList<MelmeTro.MIRORELItem> rows = new TypedList<MelmeTro.MIRORELItem>();

    for (int i = 0; i < parameters.Count(); i++)
    {
      MelmeTro.MIRORELItem row = RowFactory.Create();
      SpParameterInfo info = parameters.ParameterAt(i);
      row.SetAttr("CatalogName", info.GetCatalogName());
      row.SetAttr("SchemaName", info.GetSchemaName());
      row.SetAttr("ProcedureName", info.GetProcedureName());
      row.SetAttr("ColumnName", info.GetParameterName());
      // Direction holds the parameter type returned by GetParamType, as text.
      row.SetAttr("Direction", info.GetParamType() + "");
      row.SetAttr("DataType", info.GetDataType() + "");
      row.SetAttr("DataTypeName", info.GetDataTypeName());
      row.SetAttr("NumericPrecision", info.GetPrecision() + "");
      row.SetAttr("Length", info.GetColumnSize() + "");
      // The attribute name NumbericScale matches the column of the same name in the
      // sys_procedureparameters layout, so the two must change together.
      row.SetAttr("NumbericScale", info.GetScale() + "");
      row.SetAttr("IsNullable", info.GetIsNullable() + "");
      row.SetAttr("Description", info.GetDescription());
      row.SetAttr("Ordinal", info.GetOrdinal() + "");
      rows.Add(row);
    }

    return rows;
  }

  /// <summary>
  /// Builds the rows of sys_querystats.
  /// </summary>
  private TypedList<MelmeTro.MIRORELItem> GetSysQueryStatsRows(string connectionId, string id)
  {
    TypedList<MelmeTro.MIRORELItem> rows = new TypedList<MelmeTro.MIRORELItem>();
    // Either filter may be null; the entries come from the result cache rather than from the
    // session.
    CacheEntry3[] entries = ResultCacheManager.FindEntries(connectionId, id);

    for (int i = 0; i < entries.Length; i++)
    {
      rows.Add(CreateQueryStatsRow(entries[i]));
    }

    return rows;
  }

  /// <summary>
  /// Maps a cache entry onto a sys_querystats row: Key as Id, TableName as ConnectionId, Original
  /// as Sql, IsPinned as IsRunning and HitCount as AffectedRows. A null Options leaves StartTime
  /// null; otherwise it is formatted as yyyy-MM-dd HH:mm:ss.
  /// </summary>
  private static MelmeTro.MIRORELItem CreateQueryStatsRow(CacheEntry3 entry)
  {
    MelmeTro.MIRORELItem row = RowFactory.Create();
    row.SetAttr("Id", entry.Key);
    row.SetAttr("ConnectionId", entry.TableName);
    row.SetAttr("Sql", entry.Original);
    // IsRunning is written as the lowercase text true or false.
    row.SetAttr("IsRunning", entry.IsPinned ? "true" : "false");
    row.SetAttr("StartTime", entry.Options == null ? null : entry.Options.Format("yyyy-MM-dd HH:mm:ss"));
    row.SetAttr("AffectedRows", entry.HitCount + "");
    return row;
  }

  /// <summary>
  /// Creates a static table of metadata for sys_catalogs.
  /// </summary>
  /// <returns>Metadata for sys_catalogs.</returns>
  private ColumnInfoCollection GetSysCatalogsColumns()
  {
    // The null check and the build both happen under the static lock, so concurrent first calls
    // build the list only once.
    lock (SyncRoot)
    {
      if (sysCatalogsColumns == null)
      {
        sysCatalogsColumns = new TypedList<ColumnInfo>();
        int ordinal = 0;
        sysCatalogsColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(null, null, null, "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
      }
    }

    return new ColumnInfoCollection(sysCatalogsColumns.ToArrayOf(typeof(ColumnInfo)));
  }

  /// <summary>
  /// Creates a static table of metadata for sys_schemas.
  /// </summary>
  /// <returns>Metadata for sys_schemas.</returns>
  private ColumnInfoCollection GetSysSchemaColumns(string catalog)
  {
    lock (SyncRoot)
    {
      if (sysSchemasColumns == null)
      {
        sysSchemasColumns = new TypedList<ColumnInfo>();
        int ordinal = 0;
        // The catalog passed on the first call is stored in both columns and reused for every
        // later caller.
        sysSchemasColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, null, null, "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysSchemasColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, null, null, "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
      }
    }

    return new ColumnInfoCollection(sysSchemasColumns.ToArrayOf(typeof(ColumnInfo)));
  }

  /// <summary>
  /// Creates a static table of metadata for sys_tablesviews.
  /// </summary>
  private ColumnInfoCollection GetSysTablesViewsColumns(string catalog, string schema, string table)
  {
    lock (SyncRoot)
    {
      if (sysTablesViewsColumns == null)
      {
        sysTablesViewsColumns = new TypedList<ColumnInfo>();
        int ordinal = 0;
        sysTablesViewsColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysTablesViewsColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysTablesViewsColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "TableName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysTablesViewsColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "TableType", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysTablesViewsColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "Description", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        // IsUpdateable is declared boolean with size 3; the row builders fill it with the text
        // true or false.
        sysTablesViewsColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "IsUpdateable", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
      }
    }

    return new ColumnInfoCollection(sysTablesViewsColumns.ToArrayOf(typeof(ColumnInfo)));
  }

  /// <summary>
  /// Creates a static table of metadata for sys_tables.
  /// </summary>
  /// <returns>Metadata for sys_tables.</returns>
  private ColumnInfoCollection GetSysTablesColumns(string catalog, string schema, string table)
  {
    lock (SyncRoot)
    {
      if (sysTablesColumns == null)
      {
        sysTablesColumns = new TypedList<ColumnInfo>();
        int ordinal = 0;
        sysTablesColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysTablesColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysTablesColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "TableName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysTablesColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "TableType", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysTablesColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "Description", "512", ordinal++, "string", false, true, "true", "", "", "", false, null, false));
      }
    }

    return new ColumnInfoCollection(sysTablesColumns.ToArrayOf(typeof(ColumnInfo)));
  }

  /// <summary>
  /// Creates a static table of metadata for sys_views.
  /// </summary>
  private ColumnInfoCollection GetSysViewsColumns(string catalog, string schema, string table)
  {
    lock (SyncRoot)
    {
      if (sysViewsColumns == null)
      {
        sysViewsColumns = new TypedList<ColumnInfo>();
        int ordinal = 0;
        sysViewsColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysViewsColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysViewsColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "TableName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysViewsColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "TableType", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysViewsColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "Description", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysViewsColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "IsUpdateable", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
      }
    }

    return new ColumnInfoCollection(sysViewsColumns.ToArrayOf(typeof(ColumnInfo)));
  }

  /// <summary>
  /// Creates a static table of metadata for sys_tablecolumns, including the customized columns.
  /// </summary>
  private ColumnInfoCollection GetSysTableColumnsColumns(string catalog, string schema, string table)
  {
    lock (SyncRoot)
    {
      if (sysTableColumnsColumns == null)
      {
        sysTableColumnsColumns = new TypedList<ColumnInfo>();

        // The mappings are parsed at most once per process, on the first build; a parse failure is
        // rethrown as an MIRORELException with no code and the original text.
        if (tableColumnMappings == null)
        {
          try
          {
            tableColumnMappings = ParseColumnMappings(DbOptions.CustomizedSysTableColumns);
          }
          catch (Exception ex)
          {
            throw new MelmeTro.MIRORELException(null, StringUtil.ErrorText(ex));
          }
        }

        // The fixed columns come first, then one column per mapping.
        AddTableColumnsColumns(sysTableColumnsColumns, catalog, schema, table, tableColumnMappings);
      }
    }

    return new ColumnInfoCollection(sysTableColumnsColumns.ToArrayOf(typeof(ColumnInfo)));
  }

  /// <summary>
  /// Creates a static table of metadata for sys_viewcolumns, including the customized columns.
  /// </summary>
  private ColumnInfoCollection GetSysViewColumnsColumns(string catalog, string schema, string table)
  {
    lock (SyncRoot)
    {
      if (sysViewColumnsColumns == null)
      {
        sysViewColumnsColumns = new TypedList<ColumnInfo>();

        if (viewColumnMappings == null)
        {
          try
          {
            viewColumnMappings = ParseColumnMappings(DbOptions.CustomizedSysViewColumns);
          }
          catch (Exception ex)
          {
            throw new MelmeTro.MIRORELException(null, StringUtil.ErrorText(ex));
          }
        }

        AddTableColumnsColumns(sysViewColumnsColumns, catalog, schema, table, viewColumnMappings);
      }
    }

    return new ColumnInfoCollection(sysViewColumnsColumns.ToArrayOf(typeof(ColumnInfo)));
  }

  /// <summary>
  /// Appends the seventeen fixed columns with ordinals 0 to 16, then one 255-character string
  /// column per mapping from ordinal 17 onward, in mapping order. These names are the attributes
  /// GetSysTableColumnsRows writes into each row, so both lists must stay aligned.
  /// </summary>
  private static void AddTableColumnsColumns(TypedList<ColumnInfo> list, string catalog, string schema, string table, TypedList<ColumnMapping> mappings)
  {
    int ordinal = 0;
    list.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
    list.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
    list.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "TableName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
    list.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "ColumnName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
    list.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "DataType", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
    list.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "DataTypeName", "32", ordinal++, "string", false, true, null, "", "", "", false, null, false));
    list.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "Length", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
    list.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "NumericScale", "5", ordinal++, "int", false, true, null, "", "", "", false, null, false));
    list.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "IsNullable", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
    list.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "Description", "1024", ordinal++, "string", false, true, null, "", "", "", false, null, false));
    list.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "Ordinal", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
    // IsAutoIncrement and IsGeneratedColumn are declared as strings, while the other flag columns
    // are declared boolean.
    list.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "IsAutoIncrement", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
    list.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "IsGeneratedColumn", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
    list.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "IsReadOnly", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
    list.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "IsKey", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
    list.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "NumericPrecision", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
    list.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "IsHidden", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));

    if (mappings != null)
    {
      using (TypedEnumerator<ColumnMapping> it = mappings.GetTypedEnumerator())
      {
        while (it.MoveNext())
        {
          ColumnMapping mapping = it.Current;
          list.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, mapping.ColumnName, "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        }
      }
    }
  }

  /// <summary>
  /// Creates a static table of metadata for sys_identity.
  /// </summary>
  private ColumnInfoCollection GetSysIdentityColumns(string catalog, string schema, string table)
  {
    lock (SyncRoot)
    {
      if (sysIdentityColumns == null)
      {
        sysIdentityColumns = new TypedList<ColumnInfo>();
        int ordinal = 0;
        sysIdentityColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "Id", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysIdentityColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "Batch", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysIdentityColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "Operation", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysIdentityColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "Message", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
      }
    }

    return new ColumnInfoCollection(sysIdentityColumns.ToArrayOf(typeof(ColumnInfo)));
  }

  /// <summary>
  /// Creates a static table of metadata for sys_indexes.
  /// </summary>
  private ColumnInfoCollection GetSysIndexesColumns(string catalog, string schema, string table)
  {
    lock (SyncRoot)
    {
      if (sysIndexesColumns == null)
      {
        sysIndexesColumns = new TypedList<ColumnInfo>();
        int ordinal = 0;
        sysIndexesColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysIndexesColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysIndexesColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "TableName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysIndexesColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "IndexName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysIndexesColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "ColumnName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysIndexesColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "IsUnique", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
        sysIndexesColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "IsPrimary", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
        // Type and OrdinalPosition are declared short; the row builder writes them as text.
        sysIndexesColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "Type", "12", ordinal++, "short", false, true, null, "", "", "", false, null, false));
        sysIndexesColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "SortOrder", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysIndexesColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "OrdinalPosition", "12", ordinal++, "short", false, true, null, "", "", "", false, null, false));
      }
    }

    return new ColumnInfoCollection(sysIndexesColumns.ToArrayOf(typeof(ColumnInfo)));
  }

  /// <summary>
  /// Creates a static table of metadata for sys_procedures.
  /// </summary>
  private ColumnInfoCollection GetSysProceduresColumns(string catalog, string schema, string table)
  {
    lock (SyncRoot)
    {
      if (sysProceduresColumns == null)
      {
        sysProceduresColumns = new TypedList<ColumnInfo>();
        int ordinal = 0;
        sysProceduresColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysProceduresColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysProceduresColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "ProcedureName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysProceduresColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "Description", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
      }
    }

    return new ColumnInfoCollection(sysProceduresColumns.ToArrayOf(typeof(ColumnInfo)));
  }

  /// <summary>
  /// Creates a static table of metadata for sys_procedureparameters.
  /// </summary>
  private ColumnInfoCollection GetSysProcedureParametersColumns(string catalog, string schema, string table)
  {
    lock (SyncRoot)
    {
      if (sysProcedureParametersColumns == null)
      {
        sysProcedureParametersColumns = new TypedList<ColumnInfo>();
        int ordinal = 0;
        sysProcedureParametersColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysProcedureParametersColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysProcedureParametersColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "ProcedureName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysProcedureParametersColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "ColumnName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysProcedureParametersColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "Direction", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
        sysProcedureParametersColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "DataType", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
        sysProcedureParametersColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "DataTypeName", "32", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysProcedureParametersColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "NumericPrecision", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
        sysProcedureParametersColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "Length", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
        sysProcedureParametersColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "NumbericScale", "5", ordinal++, "int", false, true, null, "", "", "", false, null, false));
        sysProcedureParametersColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "IsNullable", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
        sysProcedureParametersColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "Description", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysProcedureParametersColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "Ordinal", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
      }
    }

    return new ColumnInfoCollection(sysProcedureParametersColumns.ToArrayOf(typeof(ColumnInfo)));
  }

  /// <summary>
  /// Creates a static table of metadata for sys_keycolumns.
  /// </summary>
  private ColumnInfoCollection GetSysKeysColumns(string catalog, string schema, string table)
  {
    lock (SyncRoot)
    {
      if (sysKeyColumnsColumns == null)
      {
        sysKeyColumnsColumns = new TypedList<ColumnInfo>();
        int ordinal = 0;
        sysKeyColumnsColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysKeyColumnsColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysKeyColumnsColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "TableName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysKeyColumnsColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "ColumnName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysKeyColumnsColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "IsKey", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
        sysKeyColumnsColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "IsForeignKey", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
        sysKeyColumnsColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "PrimaryKeyName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysKeyColumnsColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "ForeignKeyName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysKeyColumnsColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "ReferencedCatalogName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysKeyColumnsColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "ReferencedSchemaName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysKeyColumnsColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "ReferencedTableName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysKeyColumnsColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "ReferencedColumnName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
      }
    }

    return new ColumnInfoCollection(sysKeyColumnsColumns.ToArrayOf(typeof(ColumnInfo)));
  }

  /// <summary>
  /// Creates a static table of metadata for sys_connection_props.
  /// </summary>
  private ColumnInfoCollection GetSysConnPropertiesColumns(string catalog, string schema, string table)
  {
    lock (SyncRoot)
    {
      if (sysConnectionPropsColumns == null)
      {
        sysConnectionPropsColumns = new TypedList<ColumnInfo>();
        int ordinal = 0;
        sysConnectionPropsColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "Name", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysConnectionPropsColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "ShortDescription", "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysConnectionPropsColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "Type", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysConnectionPropsColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "Values", "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysConnectionPropsColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "Default", "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysConnectionPropsColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "Category", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysConnectionPropsColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "Required", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
        sysConnectionPropsColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "Value", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysConnectionPropsColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "IsSessionProperty", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
      }
    }

    return new ColumnInfoCollection(sysConnectionPropsColumns.ToArrayOf(typeof(ColumnInfo)));
  }

  /// <summary>
  /// Creates a static table of metadata for sys_sqlinfo.
  /// </summary>
  private ColumnInfoCollection GetSysSqlInfoColumns(string catalog, string schema, string table)
  {
    lock (SyncRoot)
    {
      if (sysSqlInfoColumns == null)
      {
        sysSqlInfoColumns = new TypedList<ColumnInfo>();
        int ordinal = 0;
        // Upper-case NAME and VALUE match the attributes CreateRow writes into the sys_sqlinfo
        // rows.
        sysSqlInfoColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "NAME", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysSqlInfoColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "VALUE", "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
      }
    }

    return new ColumnInfoCollection(sysSqlInfoColumns.ToArrayOf(typeof(ColumnInfo)));
  }

  /// <summary>
  /// Creates a static table of metadata for sys_querystats.
  /// </summary>
  private ColumnInfoCollection GetSysQueryStatsColumns(string catalog, string schema, string table)
  {
    lock (SyncRoot)
    {
      if (sysQueryStatsColumns == null)
      {
        sysQueryStatsColumns = new TypedList<ColumnInfo>();
        int ordinal = 0;
        sysQueryStatsColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "Id", "255", ordinal++, "string", true, true, null, "", "", "", false, null, false));
        sysQueryStatsColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "Sql", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysQueryStatsColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "StartTime", "255", ordinal++, "timestamp", false, true, null, "", "", "", false, null, false));
        sysQueryStatsColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "IsRunning", "3", ordinal++, "boolean", false, false, null, "", "", "", false, null, false));
        sysQueryStatsColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "AffectedRows", "255", ordinal++, "long", false, false, null, "", "", "", false, null, false));
      }
    }

    return new ColumnInfoCollection(sysQueryStatsColumns.ToArrayOf(typeof(ColumnInfo)));
  }

  /// <summary>
  /// Creates a static table of metadata for sys_options.
  /// </summary>
  private ColumnInfoCollection GetSysOptionsColumns(string catalog, string schema, string table)
  {
    lock (SyncRoot)
    {
      if (sysOptionsColumns == null)
      {
        sysOptionsColumns = new TypedList<ColumnInfo>();
        int ordinal = 0;
        // Name and Value match the attributes CreateRowConnection writes into the sys_options
        // rows.
        sysOptionsColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "Name", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        sysOptionsColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "Value", "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
      }
    }

    return new ColumnInfoCollection(sysOptionsColumns.ToArrayOf(typeof(ColumnInfo)));
  }

  /// <summary>
  /// Parses the customized column settings, each of the form name=key.
  /// </summary>
  private TypedList<ColumnMapping> ParseColumnMappings(DbOptions option)
  {
    // Each configured string describes one mapping; a missing option yields no mappings rather
    // than an error.
    string[] values = AppConfig.ConfigReader.GetConfigAsStringArray(option);

    if (values == null)
      return new TypedList<ColumnMapping>();

    TypedList<ColumnMapping> mappings = new TypedList<ColumnMapping>();

    for (int i = 0; i < values.Length; i++)
    {
      // The text is read as SQL tokens in the order name, '=' and key; for Tags = tag_key the
      // mapping is column Tags filled from extra info tag_key.
      SqlTokenizer tokenizer = new SqlTokenizer(values[i]);
      string name = tokenizer.NextToken().Value;
      tokenizer.EnsureNextToken("=");
      string key = tokenizer.NextToken().Value;

      // Any token left after the key rejects the whole setting with an error.
      if (!tokenizer.EOF())
        throw new MelmeTro.MIRORELException("ParseReference", ErrorFactory2.Format("CustomizedSysTableOrViewColumns value is invalid.", new object[0]));

      // A pair with an empty name or key is dropped without an error.
      if (!StringUtil.IsNullOrEmpty(name) && !StringUtil.IsNullOrEmpty(key))
        mappings.Add(new ColumnMapping(name, key));
    }

    return mappings;
  }

  /// <summary>
  /// Returns the rows whose value in the given column matches the value, using LIKE or '='.
  /// </summary>
  private static TypedList<MelmeTro.MIRORELItem> FilterRows(string countOf, string name, string value, TypedList<MelmeTro.MIRORELItem> rows)
  {
    // Matching rows are collected into a new list; the input list is not changed.
    TypedList<MelmeTro.MIRORELItem> entity_list = new TypedList<MelmeTro.MIRORELItem>();

    using (TypedEnumerator<MelmeTro.MIRORELItem> it = rows.GetTypedEnumerator())
    {
      while (it.MoveNext())
      {
        MelmeTro.MIRORELItem r = it.Current;
        string valueOfVariable = r.GetAttr(countOf);

        // Rows with no value in the compared column never match.
        if (valueOfVariable != null)
        {
          bool match = false;

          // Only LIKE, in any case, and = are understood; any other operator matches nothing, so
          // the result is empty. LIKE converts the SQL pattern before matching, while = ignores
          // case, so a value of count selects a row whose value is COUNT.
          if (ByteConverter.EqualsOrdinalIgnoreCase(name, "LIKE"))
          {
            match = WildcardMatcher.IsMatch(valueOfVariable, StringUtil.LikeToPattern(value));
          }
          else if (name == "=")
          {
            match = ByteConverter.EqualsOrdinalIgnoreCase(valueOfVariable, value);
          }

          if (match)
          {
            entity_list.Add(r);
          }
        }
      }
    }

    return entity_list;
  }

  /// <summary>
  /// Builds the rows of sys_sqlinfo, filtered by a simple criteria when present.
  /// </summary>
  /// <param name="columnExpr"></param>
  /// <returns></returns>
  private static TypedList<MelmeTro.MIRORELItem> BuildResults(SqlConditionNode columnExpr)
  {
    // Starts from the cached sys_sqlinfo rows; when the criteria is not usable, these same rows
    // are returned unfiltered.
    TypedList<MelmeTro.MIRORELItem> rows = BuildDatabasePropertyRows();

    // Only a criteria that is one comparison with a column on the left and a right side is
    // applied; any other shape returns all rows.
    if (columnExpr is SqlCriteria)
    {
      SqlCriteria crit = (SqlCriteria)columnExpr;

      if (crit.GetLeft() is SqlGeneralColumn && crit.GetOperatorAsString() != null && crit.GetRight() != null)
      {
        try
        {
          // A failure while evaluating the right side is rethrown as an MIRORELException carrying the
          // original message.
          return FilterRows(crit.GetResolvedLeftName(), crit.GetOperatorAsString(), crit.GetRight().Evaluate().GetValueAsString((string)null), rows);
        }
        catch (Exception ex)
        {
          throw new MelmeTro.MIRORELException("", MimeCodecException.GetExceptionText(ex));
        }
      }
    }

    return rows;
  }

  /// <summary>
  /// Returns the value of the named row of sys_sqlinfo.
  /// </summary>
  private static string GetConnectionPropertyValue(string name)
  {
    // Looks up a sys_sqlinfo row by name with case-insensitive equality and returns its Value
    // attribute from the first match, or null when no row matches.
    TypedList<MelmeTro.MIRORELItem> list = BuildDatabasePropertyRows();
    list = FilterRows("Name", "=", name, list);
    string value;

    if (list.GetCount() > 0)
    {
      value = list.Get(0).GetAttr("Value");
    }
    else
    {
      value = null;
    }

    return value;
  }

  /// <summary>
  /// Builds the rows of sys_options, filtered by a simple criteria when present.
  /// </summary>
  private static TypedList<MelmeTro.MIRORELItem> BuildResultConnection(SqlConditionNode columnExpr)
  {
    // Same filtering as BuildResults, over the cached sys_options rows.
    TypedList<MelmeTro.MIRORELItem> rows = BuildDatabaseConnectionRows();

    if (columnExpr is SqlCriteria)
    {
      SqlCriteria crit = (SqlCriteria)columnExpr;

      if (crit.GetLeft() is SqlGeneralColumn && crit.GetOperatorAsString() != null && crit.GetRight() != null)
      {
        try
        {
          return FilterRows(crit.GetResolvedLeftName(), crit.GetOperatorAsString(), crit.GetRight().Evaluate().GetValueAsString((string)null), rows);
        }
        catch (Exception ex)
        {
          throw new MelmeTro.MIRORELException("", MimeCodecException.GetExceptionText(ex));
        }
      }
    }

    return rows;
  }

  /// <summary>
  /// returns true if a given value equals the configured value.
  /// </summary>
  private static bool IsConfigValueContaining(string propertyName, string value)
  {
    // Compares the whole stored value with the given one, ignoring case.
    return IsConfigValueContaining(propertyName, value, false);
  }

  /// <summary>
  /// returns true if a given value is in the comma seperated list.
  /// </summary>
  /// <param name="propertyName"></param>
  /// <param name="value"></param>
  /// <param name="split"></param>
  /// <returns></returns>
  private static bool IsConfigValueContaining(string propertyName, string value, bool split)
  {
    // With split, the stored value is cut at commas and each trimmed item is compared ignoring
    // case; for a stored value LEFT, RIGHT and the value right the result is true. A missing entry
    // always gives false.
    string val = GetConnectionPropertyValue(propertyName);

    if (val != null)
    {
      if (split)
      {
        string[] array = StringUtil.Split(val, ',');

        for (int i = 0; i < array.Length; i++)
        {
          string splitVal = array[i].Trim();

          if (ByteConverter.EqualsOrdinalIgnoreCase(splitVal, value))
          {
            return true;
          }
        }
      }
      else
      {
        return ByteConverter.EqualsOrdinalIgnoreCase(val, value);
      }
    }

    return false;
  }

  /// <summary>
  /// Builds the rows of sys_sqlinfo from the capabilities and configuration of the provider.
  /// </summary>
  /// <returns></returns>
  private static TypedList<MelmeTro.MIRORELItem> BuildDatabasePropertyRows()
  {
    // Built once per process from provider capabilities and configuration; later changes to either
    // do not reach the cached rows.
    lock (SyncRoot)
    {
      if (dbProperties == null)
      {
        dbProperties = new TypedList<MelmeTro.MIRORELItem>();

        string agLev = "";

        // Without aggregate support the value is an empty string, not NO.
        if (IsSupported("aggs"))
        {
          agLev = "AVG, COUNT, MAX, MIN, SUM, DISTINCT";
        }

        dbProperties.Add(CreateRow("AGGREGATE_FUNCTIONS", agLev));
        dbProperties.Add(CreateRow("COUNT", IsSupported("count") ? "YES" : "NO"));
        // Quote characters default to [ and ] when not configured.
        dbProperties.Add(CreateRow("IDENTIFIER_QUOTE_OPEN_CHAR", AppConfig.ConfigReader.GetConfigAsString(DbOptions.IdentifierOpenQuote, "[")));
        dbProperties.Add(CreateRow("IDENTIFIER_QUOTE_CLOSE_CHAR", AppConfig.ConfigReader.GetConfigAsString(DbOptions.IdentifierCloseQuote, "]")));

        TextBuilder cols = new TextBuilder();

        // The provider's names are joined with a comma and a space; a null list gives an empty
        // value.
        if (GetColumnNames() != null)
        {
          string[] operators = GetColumnNames();

          for (int i = 0; i < operators.Length; i++)
          {
            if (cols.Length > 0)
              cols.Append(", ");

            cols.Append(operators[i]);
          }
        }

        dbProperties.Add(CreateRow("SUPPORTED_OPERATORS", cols.ToString()));

        // GROUP_BY is NO without group-by support; otherwise NO_RELATION or EQUALS_SELECT, with
        // SQL_GB_COLLATE appended when collation is supported. For example group-by and collate
        // support without groupbynorelation gives EQUALS_SELECT, SQL_GB_COLLATE.
        string glLev = "NO";
        if (IsSupported("groupby"))
        {
          glLev = "";

          if (IsSupported("groupbynorelation"))
          {
            glLev = "NO_RELATION";
          }
          else
          {
            glLev = "EQUALS_SELECT";
          }

          // check for collate
          if (IsSupported("groupbycollate"))
          {
            glLev += ", SQL_GB_COLLATE";
          }
        }

        dbProperties.Add(CreateRow("GROUP_BY", glLev));
        string capLev = "";

        // joins is checked first, so when both joins and joinsfull are set the shorter list is
        // reported; OUTER_JOINS is YES if either is set.
        if (IsSupported("joins"))
        {
          capLev = "LEFT, RIGHT, FULL, INNER";
        }
        else if (IsSupported("joinsfull"))
        {
          capLev = "NESTED, LEFT, RIGHT, INNER, NOT_ORDERED, ALL_COMPARISON_OPS";
        }

        dbProperties.Add(CreateRow("OJ_CAPABILITIES", (IsSupported("joins") || IsSupported("joinsfull")) ? capLev : "NO"));
        dbProperties.Add(CreateRow("OUTER_JOINS", (IsSupported("joins") || IsSupported("joinsfull")) ? "YES" : "NO"));

        string subQueriesLevel = "";

        // Same precedence for subqueries: the basic list wins over the full one when both keys are
        // set, and NO is reported when neither is.
        if (IsSupported("subqueries"))
        {
          subQueriesLevel = "COMPARISON, EXISTS, IN";
        }
        else if (IsSupported("subqueriesfull"))
        {
          subQueriesLevel = "COMPARISON, EXISTS, IN, CORRELATED_SUBQUERIES, QUANTIFIED";
        }

        dbProperties.Add(CreateRow("SUBQUERIES", (IsSupported("subqueries") || IsSupported("subqueriesfull")) ? subQueriesLevel : "NO"));
        dbProperties.Add(CreateRow("STRING_FUNCTIONS", PopulateStringFunctions()));
        dbProperties.Add(CreateRow("NUMERIC_FUNCTIONS", PopulateNumericFunctions()));
        dbProperties.Add(CreateRow("TIMEDATE_FUNCTIONS", PopulateTimeDateFunctions()));
        // Replication and identifier settings default to null when not configured, giving rows
        // with a null value.
        dbProperties.Add(CreateRow("REPLICATION_SKIP_TABLES", AppConfig.ConfigReader.GetConfigAsString(DbOptions.ReplicationSkipTables, (string)null)));
        dbProperties.Add(CreateRow("REPLICATION_TIMECHECK_COLUMNS", AppConfig.ConfigReader.GetConfigAsString(DbOptions.ReplicationTimeCheckColumns, (string)null)));
        dbProperties.Add(CreateRow("IDENTIFIER_PATTERN", AppConfig.ConfigReader.GetConfigAsString(DbOptions.IdentifierPattern, (string)null)));
        // DDL and DML capabilities default to FULL when not configured.
        dbProperties.Add(CreateRow("DDL_CAPABILITIES", AppConfig.ConfigReader.GetConfigAsString(DbOptions.DDLCapabilities, "FULL")));
        dbProperties.Add(CreateRow("DML_CAPABILITIES", AppConfig.ConfigReader.GetConfigAsString(DbOptions.DMLCapabilities, "FULL")));
      }
    }

    return dbProperties;
  }

  /// <summary>
  /// Builds one row for each configured driver option.
  /// </summary>
  /// <returns></returns>
  private static TypedList<MelmeTro.MIRORELItem> BuildDatabaseConnectionRows()
  {
    lock (SyncRoot)
    {
      if (dbConnectionValues == null)
      {
        dbConnectionValues = new TypedList<MelmeTro.MIRORELItem>();
        // Walks every DbOptions value and adds a row for each one that has a configured value.
        Array options = Enum.GetValues(typeof(DbOptions));

        if (options != null)
        {
          for (int i = 0; i < options.Length; i++)
          {
            DbOptions option = (DbOptions)options.GetValue(i);
            object returnedAttributes = AppConfig.ConfigReader.GetConfigAsObject(option);

            if (returnedAttributes != null)
            {
              // Strings, booleans and integers are written with ToString, so a bool shows as True
              // or False; string arrays are joined with commas and no spaces, e.g. a and b give
              // a,b. Values of any other type are left out.
              if ((returnedAttributes is string) || (returnedAttributes is bool) || (returnedAttributes is int))
              {
                dbConnectionValues.Add(CreateRowConnection(Enum.GetName(typeof(DbOptions), option), returnedAttributes.ToString()));
              }
              else if (returnedAttributes is string[])
              {
                TextBuilder builder = new TextBuilder();
                string[] rows = (string[])returnedAttributes;

                for (int j = 0; j < rows.Length; j++)
                {
                  if (j != 0)
                    builder.Append(",");
                  builder.Append(rows[j]);
                }
                dbConnectionValues.Add(CreateRowConnection(Enum.GetName(typeof(DbOptions), option), builder.ToString()));
              }
            }
          }
        }
      }
    }
    return dbConnectionValues;
  }

  /// <summary>
  /// Returns the configured string functions, or the default list.
  /// </summary>
  private static string PopulateStringFunctions()
  {
    // A configured list is trimmed item by item and upper-cased, e.g. " left , rtrim" becomes
    // LEFT,RTRIM; an empty or missing setting gives the built-in list.
    string configured = AppConfig.ConfigReader.GetConfigAsString(DbOptions.StringFunctions);

    if (!StringUtil.IsNullOrEmpty(configured))
    {
      TextBuilder builder = new TextBuilder();
      string[] parts = StringUtil.Split(configured, ',');

      for (int i = 0; i < parts.Length; i++)
      {
        string function = parts[i].Trim();

        if (builder.Length > 0)
          builder.Append(",");

        builder.Append(function.ToUpper());
      }

      return builder.ToString();
    }

    return "ASCII,CHAR,CONCAT,LEFT,LTRIM,REPLACE,RIGHT,RTRIM,SOUNDEX,SPACE,SUBSTRING";
  }

  /// <summary>
  /// Returns the configured numeric functions, or the default list.
  /// </summary>
  private static string PopulateNumericFunctions()
  {
    // Same handling as the string functions, with its own built-in list.
    string configured = AppConfig.ConfigReader.GetConfigAsString(DbOptions.NumericFunctions);

    if (!StringUtil.IsNullOrEmpty(configured))
    {
      TextBuilder builder = new TextBuilder();
      string[] parts = StringUtil.Split(configured, ',');

      for (int i = 0; i < parts.Length; i++)
      {
        string function = parts[i].Trim();

        if (builder.Length > 0)
          builder.Append(",");

        builder.Append(function.ToUpper());
      }

      return builder.ToString();
    }

    return "ABS,ACOS,ASIN,ATAN,CEILING,COS,COT,DEGREES,EXP,FLOOR,LOG,LOG10,PI,POWER,RADIANS,RAND,ROUND,SIGN,SIN,SQRT,TAN";
  }

  /// <summary>
  /// Returns the configured time and date functions, or the default list.
  /// </summary>
  private static string PopulateTimeDateFunctions()
  {
    string configured = AppConfig.ConfigReader.GetConfigAsString(DbOptions.TimeDateFunctions);

    if (!StringUtil.IsNullOrEmpty(configured))
    {
      TextBuilder builder = new TextBuilder();
      string[] parts = StringUtil.Split(configured, ',');

      for (int i = 0; i < parts.Length; i++)
      {
        string function = parts[i].Trim();

        if (builder.Length > 0)
          builder.Append(",");

        builder.Append(function.ToUpper());
      }

      return builder.ToString();
    }

    return "CURRENT_DATE,CURRENT_TIMESTAMP,MONTH,YEAR";
  }

  /// <summary>
  /// A simple method that actually sets a row with the name and value.
  /// </summary>
  /// <param name="name"></param>
  /// <param name="value"></param>
  /// <returns></returns>
  private static MelmeTro.MIRORELItem CreateRow(string name, string value)
  {
    MelmeTro.MIRORELItem row = RowFactory.Create();
    row.SetAttr("NAME", name);
    row.SetAttr("VALUE", value);
    return row;
  }

  /// <summary>
  /// Creates a row of sys_options with the name and value.
  /// </summary>
  /// <param name="name"></param>
  /// <param name="value"></param>
  /// <returns></returns>
  private static MelmeTro.MIRORELItem CreateRowConnection(string name, string value)
  {
    MelmeTro.MIRORELItem row = RowFactory.Create();
    row.SetAttr("Name", name);
    row.SetAttr("Value", value);
    return row;
  }

  /// <summary>
  /// Returns true if the provider supports the given capability.
  /// </summary>
  private static bool IsSupported(string propertyName)
  {
    return ProviderSettings.IsSupportedKey(propertyName);
  }

  /// <summary>
  /// Considers the UpdatableTables nuance.
  /// </summary>
  /// <param name="info"></param>
  /// <param name="type"></param>
  /// <returns></returns>
  private static string IsUpdateable(TableInfo info, string type)
  {
    bool updateable;

    // With no type given, the entry's own table type decides the default.
    if (StringUtil.IsNullOrEmpty(type))
    {
      type = info.GetTableType();
    }

    // The default is false for VIEW, compared case-sensitively, and true for any other type.
    if ("VIEW".Equals(type))
    {
      updateable = false;
    }
    else
    {
      updateable = true;
    }

    // An IsUpdateable value in the extra info overrides the default when it converts to a boolean;
    // e.g. a TABLE with no value gives true, and a VIEW whose value is true gives true.
    return StringUtil.ToBoolean(info.GetExtraInfo("IsUpdateable"), updateable) ? "true" : "false";
  }

  /// <summary>
  /// Returns the operators supported by the provider.
  /// </summary>
  private static string[] GetColumnNames()
  {
    // These provider names are what sys_sqlinfo reports as SUPPORTED_OPERATORS.
    return ProviderSettings.GetEmptyNames();
  }

  /// <summary>
  /// Builds the name of a foreign key from the column and the referenced parts.
  /// </summary>
  private static string FKNAME(ColumnInfo col, string a, string b, string c, string d)
  {
    // The name is FK, the foreign key's table and column, REF, then the referenced table and
    // column, joined by underscores; optional catalog and schema parts are added only when their
    // configuration option is on and the part is non-empty. With the options off, column cust_id
    // of orders referencing customers.id gives FK_orders_cust_id_REF_customers_id.
    TextBuilder builder = new TextBuilder();
    builder.Append("FK");

    if (AppConfig.ConfigReader.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false) && !StringUtil.IsNullOrEmpty(col.GetCatalogName()))
      builder.Append("_").Append(col.GetCatalogName());

    if (AppConfig.ConfigReader.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas, false) && !StringUtil.IsNullOrEmpty(col.GetSchemaName()))
      builder.Append("_").Append(col.GetSchemaName());

    builder.Append("_").Append(col.GetTableName());

    builder.Append("_").Append(col.GetColumnName());
    builder.Append("_REF");

    if (AppConfig.ConfigReader.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false) && !StringUtil.IsNullOrEmpty(a))
      builder.Append("_").Append(a);

    if (AppConfig.ConfigReader.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false) && !StringUtil.IsNullOrEmpty(b))
      builder.Append("_").Append(b);

    builder.Append("_").Append(c);
    builder.Append("_").Append(d);

    return builder.ToString();
  }

  /// <summary>
  /// Builds the name of a primary key from the provided parts.
  /// </summary>
  /// <param name="catalog"></param>
  /// <param name="schema"></param>
  /// <param name="name"></param>
  /// <param name="column"></param>
  /// <returns></returns>
  private static string KEYNAME(string catalog, string schema, string name, string column)
  {
    // PK, optional catalog and schema parts, then table and column, joined by underscores; with
    // the options off, customers and id give PK_customers_id.
    TextBuilder builder = new TextBuilder();
    builder.Append("PK");

    if (AppConfig.ConfigReader.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false) && !StringUtil.IsNullOrEmpty(catalog))
      builder.Append("_").Append(catalog);

    if (AppConfig.ConfigReader.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false) && !StringUtil.IsNullOrEmpty(schema))
      builder.Append("_").Append(schema);

    builder.Append("_").Append(name);
    builder.Append("_").Append(column);

    return builder.ToString();
  }

  /// <summary>
  /// Gets the parameter value without removing it from the criteria.
  /// </summary>
  /// <param name="obj"></param>
  /// <param name="name"></param>
  /// <param name="parameters"></param>
  /// <returns></returns>
  private string GetParameter(SqlQueryStatement obj, string name, QueryParameterCollection parameters)
  {
    // Reads the value without touching the criteria, so the condition still takes part in the
    // later row filtering.
    return GetParameterAndRemoveCriteriaPart(obj, name, parameters, false);
  }

  /// <summary>
  /// Gets the parameter value.
  /// </summary>
  /// <param name="obj"></param>
  /// <param name="definedCol"></param>
  /// <param name="parameters"></param>
  /// <param name="removePart"></param>
  /// <returns></returns>
  private string GetParameterAndRemoveCriteriaPart(SqlQueryStatement obj, string definedCol, QueryParameterCollection parameters, bool removePart)
  {
    // Both default to the requested name, which is used as it is when no select column matches.
    string colName = definedCol;
    string alias = definedCol;
    SqlCollectionEnum<SqlColumn> it = obj.GetColumns().GetEnumerator();

    try
    {
      while (it.MoveNext())
      {
        SqlColumn col = it.Current;

        // The first select column whose alias or name equals the requested name, ignoring case,
        // supplies both the real column name and its alias.
        if (ByteConverter.EqualsOrdinalIgnoreCase(definedCol, col.GetAlias()) || ByteConverter.EqualsOrdinalIgnoreCase(definedCol, col.GetColumnName()))
        {
          colName = col.GetColumnName();
          alias = col.GetAlias();
          break;
        }
      }
    }
    finally
    {
      if (it != null)
      {
        ((IDisposable)it).Dispose();
      }
    }

    // The criteria is searched by column name first, then by alias only when nothing was found and
    // the alias differs. For SELECT TableName AS t with WHERE t = 'x', the search for TableName
    // finds nothing and the search for t gives 'x'.
    string r = InternalGetParameterAndRemoveCriteriaPart(obj, colName, parameters, removePart);

    if (r != null || ByteConverter.EqualsOrdinalIgnoreCase(colName, alias))
    {
      return r;
    }

    return InternalGetParameterAndRemoveCriteriaPart(obj, alias, parameters, removePart);
  }

  /// <summary>
  /// Gets the value that the criteria assigns to the column, optionally removing that part of the criteria.
  /// </summary>
  /// <param name="obj"></param>
  /// <param name="definedCol"></param>
  /// <param name="parameters"></param>
  /// <param name="removePart"></param>
  /// <returns></returns>
  private string InternalGetParameterAndRemoveCriteriaPart(SqlQueryStatement obj, string definedCol, QueryParameterCollection parameters, bool removePart)
  {
    string ret;
    // The returned expression is treated below as the column's value; null means the criteria
    // gives none. With removePart the matching condition is taken out of the criteria.
    SqlExpression criteria = ParameterBinder.RemoveCriteriaColumn(obj.GetCriteria(), definedCol, removePart);

    if (criteria == null)
    {
      ret = null;
    }
    else if (IntParser.IsParameter(criteria))
    {
      // A parameter placeholder is resolved from the supplied collection; a name missing from it
      // is a 400 error rather than a null result.
      QueryParameter param = ParameterBinder.FindParameter(parameters, ((SqlValueExpression)criteria).GetParameterName());

      if (param == null)
      {
        throw SqlErrors.CreateExceptionWithDetail(400, ErrorFactory2.Format("Parameter {0} was not found in the parameter collection.", new object[] { ((SqlValueExpression)criteria).GetParameterName() }));
      }
      ret = param.GetValueAsString();
    }
    else
    {
      // Any other expression is evaluated; SQL NULL gives null, which callers treat as no filter.
      SqlValue val = criteria.Evaluate();
      if (val.GetValueType() == SqlValueType.NULL)
      {
        ret = null;
      }
      else
      {
        ret = val.GetValueAsString((string)null);
      }
    }
    return ret;
  }

  /// <summary>
  /// Returns the statement that this object belongs to.
  /// </summary>
  /// <returns></returns>
  private BaseDataStatement GetParentStatement()
  {
    // Walks up GetParent from this object until a BaseDataStatement or something that is not an
    // IDataNode is reached. A null parent ends the walk and returns null; any other non-statement
    // object ends it too and makes the final cast throw InvalidCastException.
    object node = this;

    do
    {
      node = ((IDataNode)node).GetParent();
    }
    while (node is IDataNode && !(node is BaseDataStatement));

    return (BaseDataStatement)node;
  }

  /// <summary>
  /// Guards the lazy builds of all the static lists in this class.
  /// </summary>
  private static object SyncRoot = new object();
  private static string ForeignKeyNameFormat = "FK_{0}_{1}_REF_{2}_{3}";

  /// <summary>
  /// One customized column: ColumnName names the output column and row attribute, and InfoKey is
  /// the ColumnInfo extra-info key whose value fills it.
  /// </summary>
  private sealed class ColumnMapping
  {
    public string ColumnName;
    public string InfoKey;

    public ColumnMapping(string columnName, string infoKey)
    {
      ColumnName = columnName;
      InfoKey = infoKey;
    }
  }
}
}
