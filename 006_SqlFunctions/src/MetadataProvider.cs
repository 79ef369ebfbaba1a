/*
 * Answers SELECT queries against a fixed set of sys_* metadata tables (catalogs, schemas, tables,
 * views, columns, keys, indexes, procedures, connection properties, SQL info, query stats,
 * identity results and options) by building their rows in memory. ExecuteQuery pulls filter values
 * out of the WHERE clause and stores the name patterns in instance fields. It then dispatches on
 * the table name to a row builder that reads from the CacheDataConnection, and wraps the rows in a
 * PagedResultSet. GetColumns supplies each table's column layout from static lists that are built
 * once under syncRoot and shared by all instances. SetConnection must supply a CacheDataConnection
 * before any query runs, because the builders read that field directly.
 */
using System;
using System.Data;
using EvdeFen.Sql;

namespace SqlFunctions
{
  /// <summary>
  /// Acts both as a data-access proxy and as an IQueryEvaluation. The row builders and the
  /// column-layout builders are separate paths that meet only in ExecuteQuery, which calls
  /// GetColumns for the queried table after the rows are built.
  /// </summary>
  internal class MetadataProvider : ProxyIDataAccess, IQueryEvaluation
  {
    /// <summary>
    /// Built lazily under syncRoot by BuildSqlInfoRows and then shared by every instance. An
    /// unfiltered sys_sqlinfo query returns this very list, so nothing downstream may add to it or
    /// change its rows.
    /// </summary>
    private static ExpressionList<Binding> sqlInfoRows;

    /// <summary>
    /// Built once under syncRoot by BuildOptionRows from the option values current at that moment.
    /// Like sqlInfoRows, it is handed out directly when no filter applies.
    /// </summary>
    private static ExpressionList<Binding> optionRows;

    /// <summary>
    /// Each ExpressionList&lt;ColumnInfo&gt; from here through optionColumns holds one sys_*
    /// table's column layout. It is created on the first GetColumns call for that table and reused
    /// afterwards, and it keeps whatever catalog, schema and table values were passed on that first
    /// call.
    /// </summary>
    private static ExpressionList<ColumnInfo> catalogColumns;

    private static ExpressionList<ColumnInfo> schemaColumns;

    private static ExpressionList<ColumnInfo> tablesViewsColumns;

    private static ExpressionList<ColumnInfo> tablesColumns;

    private static ExpressionList<ColumnInfo> viewsColumns;

    /// <summary>
    /// Holds the 17 fixed column definitions from AddColumnColumns followed by one string column
    /// per entry in customTableColumns.
    /// </summary>
    private static ExpressionList<ColumnInfo> tableColumnColumns;

    /// <summary>
    /// Same layout as tableColumnColumns, but the trailing custom columns come from
    /// customViewColumns.
    /// </summary>
    private static ExpressionList<ColumnInfo> viewColumnColumns;

    private static ExpressionList<ColumnInfo> procedureColumns;

    private static ExpressionList<ColumnInfo> procedureParameterColumns;

    /// <summary>
    /// Layout of sys_keycolumns: the base column identity plus the key flags, the key names and the
    /// four Referenced* fields that GetColumnRows fills in modes 2 and 4.
    /// </summary>
    private static ExpressionList<ColumnInfo> keyColumnColumns;

    private static ExpressionList<ColumnInfo> connectionPropertyColumns;

    private static ExpressionList<ColumnInfo> sqlInfoColumns;

    private static ExpressionList<ColumnInfo> queryStatsColumns;

    private static ExpressionList<ColumnInfo> identityColumns;

    private static ExpressionList<ColumnInfo> indexColumns;

    private static ExpressionList<ColumnInfo> optionColumns;

    /// <summary>
    /// Parsed from DbOptions.CustomizedSysTableColumns only when the sys_tablecolumns layout is
    /// first built. GetColumnRows reads the same list to add the matching fields to each row, so
    /// until GetColumns has run for sys_tablecolumns this is null and rows carry no custom fields.
    /// </summary>
    private static ExpressionList<CustomColumn> customTableColumns;

    /// <summary>
    /// Counterpart of customTableColumns for sys_viewcolumns, parsed from
    /// DbOptions.CustomizedSysViewColumns.
    /// </summary>
    private static ExpressionList<CustomColumn> customViewColumns;

    /// <summary>
    /// One lock guards the lazy creation of every static list above, so two threads never build the
    /// same layout twice.
    /// </summary>
    private static object syncRoot = new object();

    /// <summary>
    /// The four pattern fields are per instance. ExecuteQuery overwrites schemaPattern,
    /// tablePattern and columnPattern at the start of every query, and the row builders read them
    /// afterwards, so they must be set before any Get*Rows call. Each is null when the WHERE clause
    /// has no criterion for its column.
    /// </summary>
    private string schemaPattern;

    private string tablePattern;

    private string columnPattern;

    /// <summary>
    /// Set only in the sys_procedures and sys_procedureparameters branches of ExecuteQuery, just
    /// before the builders that read it are called.
    /// </summary>
    private string procedurePattern;

    private const string ForeignKeyNameFormat = "FK_{0}_{1}_REF_{2}_{3}";

    /// <summary>
    /// Typed view of the connection, assigned only when SetConnection receives a
    /// CacheDataConnection. All row builders, ColumnResolver and PagedResultSet use it.
    /// </summary>
    private CacheDataConnection connection;

    /// <summary>
    /// The base proxy starts with no wrapped connection; the real one is supplied later through
    /// SetConnection.
    /// </summary>
    public MetadataProvider()
      : base(null)
    {
    }

    /// <summary>
    /// Keeps a typed reference when the connection is a CacheDataConnection and always forwards it
    /// to the base. Any other connection type leaves the typed field unchanged, which is null on a
    /// fresh instance.
    /// </summary>
    public override void SetConnection(IDataConnection dataConnection)
    {
      if (dataConnection is CacheDataConnection)
      {
        connection = (CacheDataConnection)dataConnection;
      }
      base.SetConnection(dataConnection);
    }

    /// <summary>
    /// Reports a Partial result for every query without inspecting it.
    /// </summary>
    public IQueryEvaluationResult CanExecute(SQLQuery query)
    {
      IQueryEvaluationResult result = new QueryEvaluationResult(ResultInfo.Partial);
      return result;
    }

    /// <summary>
    /// Returns the typed field, not the base class's connection. It is null if SetConnection never
    /// received a CacheDataConnection.
    /// </summary>
    public IDataConnection GetConnection()
    {
      IDataConnection dataConnection = connection;
      return dataConnection;
    }

    /// <summary>
    /// Maps a sys_* table name to its fixed column layout by testing each name with StringUtil.n in
    /// turn; the first match wins. The lower-cased table name is passed on, but it only reaches the
    /// cached list on its first build.
    /// </summary>
    public override ColumnInfo[] GetColumns(string catalog, string schema, string table)
    {
      string tableName = table;
      ColumnInfoCollection columns;
      if (StringUtil.n(tableName, "sys_catalogs"))
      {
        columns = GetCatalogColumns();
      }
      else
      {
        if (StringUtil.n(tableName, "sys_schemas"))
        {
          columns = GetSchemaColumns(catalog);
        }
        else
        {
          if (StringUtil.n(tableName, "sys_tables"))
          {
            columns = GetTablesColumns(catalog, schema, tableName.ToLower());
          }
          else
          {
            if (StringUtil.n(tableName, "sys_views"))
            {
              columns = GetViewsColumns(catalog, schema, tableName.ToLower());
            }
            else
            {
              if (StringUtil.n(tableName, "sys_tablesviews"))
              {
                columns = GetTablesViewsColumns(catalog, schema, tableName.ToLower());
              }
              else
              {
                if (StringUtil.n(tableName, "sys_tablecolumns"))
                {
                  columns = GetTableColumnColumns(catalog, schema, tableName.ToLower());
                }
                else
                {
                  if (StringUtil.n(tableName, "sys_viewcolumns"))
                  {
                    columns = GetViewColumnColumns(catalog, schema, tableName.ToLower());
                  }
                  else
                  {
                    if (StringUtil.n(tableName, "sys_procedures"))
                    {
                      columns = GetProcedureColumns(catalog, schema, tableName.ToLower());
                    }
                    else
                    {
                      if (StringUtil.n(tableName, "sys_procedureparameters"))
                      {
                        columns = GetProcedureParameterColumns(catalog, schema, tableName.ToLower());
                      }
                      else
                      {
                        if (StringUtil.n(tableName, "sys_keycolumns"))
                        {
                          columns = GetKeyColumnColumns(catalog, schema, tableName.ToLower());
                        }
                        else
                        {
                          // Both spellings of the connection-properties table share one layout,
                          // mirroring the two names accepted in ExecuteQuery.
                          if (StringUtil.n(tableName, "sys_connection_props") || StringUtil.n(tableName, "sys_connection_properties"))
                          {
                            columns = GetConnectionPropertyColumns(catalog, schema, tableName.ToLower());
                          }
                          else
                          {
                            if (StringUtil.n(tableName, "sys_sqlinfo"))
                            {
                              columns = GetSqlInfoColumns(catalog, schema, tableName.ToLower());
                            }
                            else
                            {
                              if (StringUtil.n(tableName, "sys_querystats"))
                              {
                                columns = GetQueryStatsColumns(catalog, schema, tableName.ToLower());
                              }
                              else
                              {
                                if (StringUtil.n(tableName, "sys_identity"))
                                {
                                  columns = GetIdentityColumns(catalog, schema, tableName.ToLower());
                                }
                                else
                                {
                                  // This test uses the table parameter directly rather than the
                                  // tableName copy; both hold the same value here.
                                  if (StringUtil.n(table, "sys_indexes"))
                                  {
                                    columns = GetIndexColumns(catalog, schema, tableName.ToLower());
                                  }
                                  else
                                  {
                                    if (StringUtil.n(tableName, "sys_options"))
                                    {
                                      columns = GetOptionColumns(catalog, schema, tableName.ToLower());
                                    }
                                    else
                                    {
                                      // Any other table name gets a zero-length layout rather than
                                      // an error.
                                      columns = new ColumnInfoCollection(new ColumnInfo[0]);
                                    }
                                  }
                                }
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
      ColumnInfo[] result = columns.ToColumnArray();
      return result;
    }

    /// <summary>
    /// Executes a SELECT on one sys_* table. It extracts catalog, schema, table and column values
    /// from the WHERE clause, builds the rows for the named table, resolves column metadata for the
    /// select, and wraps everything in a PagedResultSet. The instance pattern fields are rewritten
    /// here, so the row builders only see values from the current query.
    /// </summary>
    public override IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int behavior)
    {
      SqlParser parser = query.GetQuery();
      // Anything without a SELECT part, such as an update, is rejected with code 400 before any
      // state is touched.
      if (parser.GetSelect() == null)
      {
        throw ErrorMessages7.CreateExceptionWithDetail(400, ErrorFactory.f("Only SELECT queries can be executed on metadata tables.", new object[0]));
      }
      SqlQueryStatement select = parser.GetSelect();
      string tableName = null;
      string schemaName = null;
      // CatalogName is always taken as an exact value. Schema, table and column names are first
      // looked up with keepPattern true, so a pattern in the WHERE clause is kept as written in
      // the pattern fields.
      string catalogName = GetCriteriaValue(select, "CatalogName", parameters);
      schemaPattern = FindCriteriaValue(select, "SchemaName", parameters, true);
      tablePattern = FindCriteriaValue(select, "TableName", parameters, true);
      columnPattern = FindCriteriaValue(select, "ColumnName", parameters, true);
      // One builder is reused for every HasEscapedPercent call below, which writes the text it
      // produces into it.
      TextBuilder unescaped = new TextBuilder();
      // With no pattern, the exact value comes from a plain lookup. With a pattern,
      // HasEscapedPercent decides: when it reports true, the exact name is null, so the connection
      // lists everything and the row builder later narrows the list with the pattern; when false,
      // the text written to unescaped becomes the exact name.
      if (schemaPattern == null)
      {
        schemaName = GetCriteriaValue(select, "SchemaName", parameters);
      }
      else
      {
        schemaName = (!Utilities.HasEscapedPercent(schemaPattern, unescaped)) ? unescaped.ToString() : null;
      }
      if (tablePattern == null)
      {
        tableName = GetCriteriaValue(select, "TableName", parameters);
      }
      else
      {
        tableName = (!Utilities.HasEscapedPercent(tablePattern, unescaped)) ? unescaped.ToString() : null;
      }
      // The WHERE clause is evaluated once as a whole. Rows are only fetched when there is no
      // WHERE clause, or when its value is neither null nor equal to false. Otherwise rows stays
      // null and an empty result is paged.
      object criteriaValue = (select.GetCriteria() != null) ? select.GetCriteria().Evaluate() : null;
      ExpressionList<Binding> rows = null;
      if (select.GetCriteria() == null || (criteriaValue != null && !criteriaValue.Equals(false)))
      {
        // Dispatch on the queried table name, compared with EqualsIgnoreCase. A name that matches
        // none of the branches also leaves rows null.
        if (Utilities.EqualsIgnoreCase("sys_catalogs", select.GetTableName()))
        {
          rows = GetCatalogRows();
        }
        else
        {
          if (Utilities.EqualsIgnoreCase("sys_schemas", select.GetTableName()))
          {
            rows = GetSchemaRows(catalogName);
          }
          else
          {
            if (Utilities.EqualsIgnoreCase("sys_tables", select.GetTableName()))
            {
              rows = GetTableRows(catalogName, schemaName, tableName);
            }
            else
            {
              if (Utilities.EqualsIgnoreCase("sys_views", select.GetTableName()))
              {
                rows = GetViewRows(catalogName, schemaName, tableName);
              }
              else
              {
                if (Utilities.EqualsIgnoreCase("sys_tablesviews", select.GetTableName()))
                {
                  rows = GetTableAndViewRows(catalogName, schemaName, tableName);
                }
                else
                {
                  if (Utilities.EqualsIgnoreCase("sys_tablecolumns", select.GetTableName()))
                  {
                    // IsKey chooses the mode for GetColumnRows: false or absent gives mode 1 (all
                    // columns), true gives mode 3 (only key columns, with IsKey forced to true).
                    string isKeyValue = GetCriteriaValue(select, "IsKey", parameters);
                    bool isKey = Utilities.ParseBool(isKeyValue, false);
                    rows = GetColumnRows(catalogName, schemaName, tableName, ((!isKey) ? 1 : 3), customTableColumns);
                  }
                  else
                  {
                    if (Utilities.EqualsIgnoreCase("sys_viewcolumns", select.GetTableName()))
                    {
                      string isKeyValue = GetCriteriaValue(select, "IsKey", parameters);
                      bool isKey = Utilities.ParseBool(isKeyValue, false);
                      rows = GetColumnRows(catalogName, schemaName, tableName, ((!isKey) ? 1 : 3), customViewColumns);
                    }
                    else
                    {
                      if (Utilities.EqualsIgnoreCase("sys_indexes", select.GetTableName()))
                      {
                        rows = GetIndexRows(catalogName, schemaName, tableName);
                      }
                      else
                      {
                        if (Utilities.EqualsIgnoreCase("sys_procedures", select.GetTableName()))
                        {
                          // The procedure tables re-read catalog and schema with plain lookups,
                          // and the procedure name has no pattern lookup of its own: the plain
                          // value becomes procedurePattern and goes through HasEscapedPercent just
                          // like the table pattern above.
                          catalogName = GetCriteriaValue(select, "CatalogName", parameters);
                          schemaName = GetCriteriaValue(select, "SchemaName", parameters);
                          string procedureName = GetCriteriaValue(select, "ProcedureName", parameters);
                          procedurePattern = procedureName;
                          procedureName = (!Utilities.HasEscapedPercent(procedurePattern, unescaped)) ? unescaped.ToString() : null;
                          rows = GetProcedureRows(catalogName, schemaName, procedureName);
                        }
                        else
                        {
                          if (Utilities.EqualsIgnoreCase("sys_procedureparameters", select.GetTableName()))
                          {
                            catalogName = GetCriteriaValue(select, "CatalogName", parameters);
                            schemaName = GetCriteriaValue(select, "SchemaName", parameters);
                            string procedureName = GetCriteriaValue(select, "ProcedureName", parameters);
                            procedurePattern = procedureName;
                            procedureName = (!Utilities.HasEscapedPercent(procedurePattern, unescaped)) ? unescaped.ToString() : null;
                            rows = GetProcedureParameterRows(catalogName, schemaName, procedureName);
                          }
                          else
                          {
                            if (Utilities.EqualsIgnoreCase("sys_keycolumns", select.GetTableName()))
                            {
                              // IsForeignKey chooses between mode 2 (key columns plus any
                              // foreign-key rows) and mode 4 (only columns with references, as
                              // foreign-key rows). Both pass null custom columns.
                              string isForeignKeyValue = GetCriteriaValue(select, "IsForeignKey", parameters);
                              bool isForeignKey = Utilities.ParseBool(isForeignKeyValue, false);
                              rows = GetColumnRows(catalogName, schemaName, tableName, ((!isForeignKey) ? 2 : 4), null);
                            }
                            else
                            {
                              if (Utilities.EqualsIgnoreCase("sys_connection_props", select.GetTableName()) || Utilities.EqualsIgnoreCase("sys_connection_properties", select.GetTableName()))
                              {
                                // Starts from the default property collection and overlays the
                                // values the connection reports, matched by lower-cased property
                                // name.
                                ConnectionPropertyCollection properties = ConnectionDefaults.h();
                                ExpressionList<string> propertyNames = connection.ListConnectionPropertyNames();
                                for (int i = 0; i < properties.Count(); i++)
                                {
                                  Binding property = properties.GetAt(i);
                                  string propertyName = Utilities.ToLowerInvariant2(property.GetString("PropertyName"));
                                  // These three names are passed over, so their values are never
                                  // copied into the result.
                                  if (StringUtil.n(propertyName, "RTK") || StringUtil.n(propertyName, "OAuthClientId") || StringUtil.n(propertyName, "OAuthClientSecret"))
                                  {
                                    continue;
                                  }
                                  // Only properties the connection lists get a Value; all others
                                  // keep what the default collection holds.
                                  if (propertyNames.Contains(propertyName))
                                  {
                                    properties.GetAt(i).SetStringField("Value", connection.GetConnectionProperty(propertyName));
                                  }
                                }
                                // Connection property names starting with _persist_ have no
                                // default entry, so each gets a synthetic row with Category
                                // Session. Names containing rtk, oauthclientid or
                                // oauthclientsecret are skipped here as well.
                                for (int i = 0; i < propertyNames.GetCount(); i++)
                                {
                                  string name = propertyNames.GetAt(i).ToLower();
                                  if (name.StartsWith("_persist_"))
                                  {
                                    if (name.Contains("rtk") || name.Contains("oauthclientid") || name.Contains("oauthclientsecret"))
                                    {
                                      continue;
                                    }
                                    // The ten values are positional and are paired with
                                    // ConnectionPropertyCollection.KnownPropertyNames by Populate,
                                    // so their order must stay in step with that list.
                                    ExpressionList<string> values = new ExpressionList<string>();
                                    values.Add(name);
                                    values.Add("This is a session property, used to save information about this connection.");
                                    values.Add("string");
                                    values.Add("");
                                    values.Add("");
                                    values.Add("Session");
                                    values.Add("false");
                                    values.Add(connection.GetConnectionProperty(name));
                                    values.Add("True");
                                    values.Add(name);
                                    properties.Populate(values.ToArray(), ConnectionPropertyCollection.KnownPropertyNames);
                                  }
                                }
                                // Sorting runs after the synthetic rows are added, so they end up
                                // interleaved with the defaults rather than appended at the end.
                                properties.Sort();
                                rows = properties.GetItems();
                              }
                              else
                              {
                                if (Utilities.EqualsIgnoreCase("sys_sqlinfo", select.GetTableName()))
                                {
                                  // sys_sqlinfo and sys_options receive the raw criteria tree
                                  // instead of extracted values, because their filter can target
                                  // any column.
                                  rows = GetSqlInfoRows(select.GetCriteria());
                                }
                                else
                                {
                                  if (Utilities.EqualsIgnoreCase("sys_querystats", select.GetTableName()))
                                  {
                                    // Either value may be null when its criterion is absent, and
                                    // both are passed unchanged to QueryCache.FindEntries.
                                    string id = GetCriteriaValue(select, "Id", parameters);
                                    string connectionId = GetCriteriaValue(select, "ConnectionId", parameters);
                                    rows = GetQueryStatsRows(connectionId, id);
                                  }
                                  else
                                  {
                                    if (Utilities.EqualsIgnoreCase("sys_identity", select.GetTableName()))
                                    {
                                      rows = GetIdentityRows();
                                    }
                                    else
                                    {
                                      if (Utilities.EqualsIgnoreCase("sys_options", select.GetTableName()))
                                      {
                                        rows = GetOptionRows(select.GetCriteria());
                                      }
                                    }
                                  }
                                }
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
      // Column metadata is resolved even when rows is null, so a query that returns no rows still
      // carries its column layout.
      TypedHashtable<string, ColumnInfoCollection> tableColumns = new TypedHashtable<string, ColumnInfoCollection>();
      SqlTable table = select.GetTable();
      if (table != null && !Utilities.IsNullOrEmpty(table.GetName()))
      {
        ColumnInfo[] columns = GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
        // The layout is stored under the lower-cased table name, and this map is what
        // ColumnResolver and ColumnMetadataVisitor look the columns up in.
        if (!Utilities.IsNullOrEmpty(select.GetTableName()))
        {
          tableColumns.Replace(select.GetTableName().ToLower(), new ColumnInfoCollection(columns));
        }
        // The resolver must run before the visitor, because the visitor is constructed with it and
        // with the same tableColumns map.
        ColumnResolver resolver = new ColumnResolver(connection);
        resolver.Resolve(parser, tableColumns);
        ColumnMetadataVisitor visitor = new ColumnMetadataVisitor(connection, resolver, table.GetCatalog(), table.GetSchema(), table.GetName(), tableColumns);
        select.Accept(visitor);
      }
      // A null rows value becomes an empty list, so the result set never receives null. The parent
      // statement comes from walking up the node tree.
      IResultSet result = new PagedResultSet(rows == null ? new ExpressionList<Binding>() : rows, select, connection, GetParentStatement());
      return result;
    }

    /// <summary>
    /// Builds one row per catalog name, with the single CatalogName field. A null array from the
    /// connection gives an empty list.
    /// </summary>
    private ExpressionList<Binding> GetCatalogRows()
    {
      string[] catalogNames = null;
      try
      {
        catalogNames = connection.GetCatalogNames();
      }
      catch (Exception ex)
      {
        // Any failure from the connection is rethrown as a NamedException that carries the
        // original message.
        throw new NamedException("GetSchemas", Utilities.GetMessage(ex));
      }
      ExpressionList<Binding> rows = new ExpressionList<Binding>();
      if (catalogNames != null)
      {
        string[] names = catalogNames;
        for (int i = 0; i < names.Length; i++)
        {
          string catalogName = names[i];
          Binding row = ReaderFactory.CreateReader();
          row.SetStringField("CatalogName", catalogName);
          rows.Add(row);
        }
      }
      ExpressionList<Binding> result = rows;
      return result;
    }

    /// <summary>
    /// Builds one row per SchemaInfo with its catalog and schema names. The catalog argument is
    /// passed through as given, including null, and a null array gives no rows.
    /// </summary>
    private ExpressionList<Binding> GetSchemaRows(string catalog)
    {
      SchemaInfo[] schemas = null;
      try
      {
        schemas = connection.GetSchemas(catalog);
      }
      catch (Exception ex)
      {
        throw new NamedException("GetCatalogs", Utilities.GetMessage(ex));
      }
      ExpressionList<Binding> rows = new ExpressionList<Binding>();
      if (schemas != null)
      {
        SchemaInfo[] items = schemas;
        for (int i = 0; i < items.Length; i++)
        {
          SchemaInfo schemaInfo = items[i];
          Binding row = ReaderFactory.CreateReader();
          row.SetStringField("CatalogName", schemaInfo.GetCatalogName());
          row.SetStringField("SchemaName", schemaInfo.GetSchemaName());
          rows.Add(row);
        }
      }
      ExpressionList<Binding> result = rows;
      return result;
    }

    /// <summary>
    /// Fetches tables by exact catalog, schema and table name, then narrows by pattern. When
    /// ExecuteQuery nulled an exact name because of a pattern, the connection returns a wider list
    /// and the Filter calls below cut it back.
    /// </summary>
    private ExpressionList<Binding> GetTableRows(string catalog, string schema, string table)
    {
      TableInfoList tables = connection.GetTableSet(catalog, schema, table);
      // The schema filter runs before the table filter; both use mode 5 of Filter, with the
      // pattern exactly as written in the WHERE clause.
      if (Utilities.HasEscapedPercent(schemaPattern, null) && schemaPattern != null)
      {
        tables.Filter(5, schemaPattern, "SchemaName");
      }
      if (Utilities.HasEscapedPercent(tablePattern, null) && tablePattern != null)
      {
        tables.Filter(5, tablePattern, "TableName");
      }
      ExpressionList<Binding> rows = new ExpressionList<Binding>();
      for (int i = 0; i < tables.Count(); i++)
      {
        Binding row = ReaderFactory.CreateReader();
        TableInfo tableInfo = tables.TableAt(i);
        row.SetStringField("CatalogName", tableInfo.GetCatalogName());
        row.SetStringField("SchemaName", tableInfo.GetSchemaName());
        row.SetStringField("TableName", tableInfo.GetTableName());
        row.SetStringField("TableType", tableInfo.GetTableType());
        row.SetStringField("Description", tableInfo.GetRemark());
        rows.Add(row);
      }
      ExpressionList<Binding> result = rows;
      return result;
    }

    /// <summary>
    /// Turns the connection's current ResultState into identity rows: one row per stored result,
    /// with its key value, Batch, Operation and Message. With no state, the list is empty.
    /// </summary>
    private ExpressionList<Binding> GetIdentityRows()
    {
      ResultState state = connection.GetContext();
      ExpressionList<Binding> rows = new ExpressionList<Binding>();
      if (state != null)
      {
        // The key column name comes from the table recorded in the state; an empty name means none
        // was found.
        string keyColumn = GetKeyColumnName(state.GetTable());
        if (state != null)
        {
          ExpressionList<Binding> results = state.GetResults();
          if (results != null)
          {
            ItemEnumerator<Binding> enumerator = results.GetCursor();
            try
            {
              while (enumerator.MoveNext())
              {
                Binding source = enumerator.Current;
                Binding row = ReaderFactory.CreateReader();
                // When no key column is known, the value is read from the result's Id field
                // instead. For example, a table whose first key column is OrderId yields the
                // OrderId value as Id.
                row.SetStringField("Id", source.GetString(Utilities.IsNullOrEmpty(keyColumn) ? "Id" : keyColumn));
                row.SetStringField("Batch", source.GetString("Batch"));
                row.SetStringField("Operation", source.GetString("Operation"));
                row.SetStringField("Message", source.GetString("Message"));
                rows.Add(row);
              }
            }
            finally
            {
              // The cursor is disposed in finally, so it is released even if reading a result
              // throws.
              if (enumerator != null)
              {
                ((IDisposable)enumerator).Dispose();
              }
            }
          }
        }
      }
      ExpressionList<Binding> result = rows;
      return result;
    }

    /// <summary>
    /// Same fetch-then-filter pattern as GetTableRows, using the index set. Each IndexInfo becomes
    /// one row per entry, so an index spanning several columns appears once per column.
    /// </summary>
    private ExpressionList<Binding> GetIndexRows(string catalog, string schema, string table)
    {
      IndexInfoList indexes = connection.GetIndexSet(catalog, schema, table);
      if (Utilities.HasEscapedPercent(schemaPattern, null) && schemaPattern != null)
      {
        indexes.Filter(5, schemaPattern, "SchemaName");
      }
      if (Utilities.HasEscapedPercent(tablePattern, null) && tablePattern != null)
      {
        indexes.Filter(5, tablePattern, "TableName");
      }
      ExpressionList<Binding> rows = new ExpressionList<Binding>();
      for (int i = 0; i < indexes.Count(); i++)
      {
        IndexInfo indexInfo = indexes.ItemAt(i);
        Binding row = ReaderFactory.CreateReader();
        row.SetStringField("CatalogName", indexInfo.GetCatalogName());
        row.SetStringField("SchemaName", indexInfo.GetSchemaName());
        row.SetStringField("TableName", indexInfo.GetTableName());
        row.SetStringField("IndexName", indexInfo.GetIndexName());
        row.SetStringField("ColumnName", indexInfo.GetColumnName());
        // Convert.ToString turns booleans into True or False and numbers into their decimal text,
        // since every field of these rows is a string.
        row.SetStringField("IsUnique", Convert.ToString(indexInfo.GetIsUnique()));
        row.SetStringField("IsPrimary", Convert.ToString(indexInfo.GetIsprimary()));
        row.SetStringField("Type", Convert.ToString(indexInfo.GetType()));
        row.SetStringField("SortOrder", indexInfo.GetSortOrder());
        row.SetStringField("OrdinalPosition", Convert.ToString(indexInfo.GetOrdinal()));
        rows.Add(row);
      }
      ExpressionList<Binding> result = rows;
      return result;
    }

    /// <summary>
    /// Returns the name of the first column that GetIsKey marks in the table's layout, or an empty
    /// string. An empty string also comes back when the table is null or when the connection
    /// throws, because every exception is discarded.
    /// </summary>
    private string GetKeyColumnName(SqlTable table)
    {
      string keyColumn = "";
      try
      {
        if (table != null)
        {
          ColumnInfo[] columns = connection.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
          ColumnInfo[] items = columns;
          for (int i = 0; i < items.Length; i++)
          {
            ColumnInfo column = items[i];
            if (column.GetIsKey())
            {
              keyColumn = column.GetColumnName();
              break;
            }
          }
        }
      }
      catch (Exception)
      {
      }
      // On any failure keyColumn is still the initial empty string, which makes GetIdentityRows
      // fall back to the Id field.
      string result = keyColumn;
      return result;
    }

    /// <summary>
    /// Like GetTableRows, but reads the view set and adds IsUpdateable. Passing VIEW makes every
    /// view default to not updateable unless its extra info says otherwise.
    /// </summary>
    private ExpressionList<Binding> GetViewRows(string catalog, string schema, string table)
    {
      TableInfoList views = connection.GetViewSet(catalog, schema, table);
      if (Utilities.HasEscapedPercent(schemaPattern, null) && schemaPattern != null)
      {
        views.Filter(5, schemaPattern, "SchemaName");
      }
      if (Utilities.HasEscapedPercent(tablePattern, null) && tablePattern != null)
      {
        views.Filter(5, tablePattern, "TableName");
      }
      ExpressionList<Binding> rows = new ExpressionList<Binding>();
      for (int i = 0; i < views.Count(); i++)
      {
        Binding row = ReaderFactory.CreateReader();
        TableInfo tableInfo = views.TableAt(i);
        row.SetStringField("CatalogName", tableInfo.GetCatalogName());
        row.SetStringField("SchemaName", tableInfo.GetSchemaName());
        row.SetStringField("TableName", tableInfo.GetTableName());
        row.SetStringField("TableType", tableInfo.GetTableType());
        row.SetStringField("Description", tableInfo.GetRemark());
        row.SetStringField("IsUpdateable", IsUpdateable(tableInfo, "VIEW"));
        rows.Add(row);
      }
      ExpressionList<Binding> result = rows;
      return result;
    }

    /// <summary>
    /// Merges tables and views into one list. Each list is narrowed by the schema and table
    /// patterns separately before they are appended, tables first and then views.
    /// </summary>
    private ExpressionList<Binding> GetTableAndViewRows(string catalog, string schema, string table)
    {
      TableInfoList tables = connection.GetTableSet(catalog, schema, table);
      TableInfoList views = connection.GetViewSet(catalog, schema, table);
      if (Utilities.HasEscapedPercent(schemaPattern, null) && schemaPattern != null)
      {
        tables.Filter(5, schemaPattern, "SchemaName");
      }
      if (Utilities.HasEscapedPercent(tablePattern, null) && tablePattern != null)
      {
        tables.Filter(5, tablePattern, "TableName");
      }
      if (Utilities.HasEscapedPercent(schemaPattern, null) && schemaPattern != null)
      {
        views.Filter(5, schemaPattern, "SchemaName");
      }
      if (Utilities.HasEscapedPercent(tablePattern, null) && tablePattern != null)
      {
        views.Filter(5, tablePattern, "TableName");
      }
      TableInfoList combined = new TableInfoList();
      combined.AppendAll(tables);
      combined.AppendAll(views);
      // Sorting is on unless DbOptions.SortTables is configured false. When it is off, all tables
      // come before all views.
      if (MySqlDbOptions.optionBuilder.GetConfigAsBoolean(DbOptions.SortTables, true))
      {
        combined.Sort();
      }
      ExpressionList<TableInfo> added = new ExpressionList<TableInfo>();
      ExpressionList<Binding> rows = new ExpressionList<Binding>();
      for (int i = 0; i < combined.Count(); i++)
      {
        Binding row = ReaderFactory.CreateReader();
        TableInfo tableInfo = combined.TableAt(i);
        // Entries already emitted, as judged by the added list's Contains, are skipped, so an
        // object appearing in both sets yields a single row.
        if (!added.Contains(tableInfo))
        {
          row.SetStringField("CatalogName", tableInfo.GetCatalogName());
          row.SetStringField("SchemaName", tableInfo.GetSchemaName());
          row.SetStringField("TableName", tableInfo.GetTableName());
          row.SetStringField("TableType", tableInfo.GetTableType());
          row.SetStringField("Description", tableInfo.GetRemark());
          // Passing null makes IsUpdateable use each entry's own TableType, so views default to
          // false and everything else to true.
          row.SetStringField("IsUpdateable", IsUpdateable(tableInfo, null));
          rows.Add(row);
          added.Add(tableInfo);
        }
      }
      ExpressionList<Binding> result = rows;
      return result;
    }

    /// <summary>
    /// Builds column rows for sys_tablecolumns, sys_viewcolumns and sys_keycolumns. The mode
    /// decides the source and the output: 1 lists every column; 3 lists only key columns; 4 lists
    /// only columns with references, as foreign-key rows; 2 lists key columns plus a foreign-key
    /// row for each reference. customColumns adds extra fields from each column's extra info.
    /// </summary>
    private ExpressionList<Binding> GetColumnRows(string catalog, string schema, string table, int mode, ExpressionList<CustomColumn> customColumns)
    {
      ColumnInfoCollection columns;
      // Modes 2, 3 and 4 all read GetPrimaryKeyColumns, and only mode 1 reads the full column set.
      // The casts to ColumnInfoList further down assume this collection is one.
      if (mode >= 2)
      {
        columns = connection.GetPrimaryKeyColumns(catalog, schema, table);
      }
      else
      {
        columns = connection.GetColumnSet(catalog, schema, table);
      }
      if (Utilities.HasEscapedPercent(schemaPattern, null) && schemaPattern != null)
      {
        columns.Filter(5, schemaPattern, "SchemaName");
      }
      if (Utilities.HasEscapedPercent(tablePattern, null) && tablePattern != null)
      {
        columns.Filter(5, tablePattern, "TableName");
      }
      // The column pattern is applied after the schema and table patterns, so all three narrow the
      // same list in turn.
      if (Utilities.HasEscapedPercent(columnPattern, null) && columnPattern != null)
      {
        columns.Filter(5, columnPattern, "ColumnName");
      }
      // Pseudo columns are hidden unless the PseudoColumns connection property names them for this
      // table. FilterByName keeps only the entries that apply to the table argument.
      string pseudoColumnsValue = connection.GetConnectionProperty("PseudoColumns");
      ExpressionList<PseudoColumn> pseudoColumns = SqlMetadataHelper.FilterByName(pseudoColumnsValue, table);
      ExpressionList<Binding> rows = new ExpressionList<Binding>();
      for (int i = 0; i < columns.Count(); i++)
      {
        Binding row = ReaderFactory.CreateReader();
        ColumnInfo column = columns.GetColumnAt(i);
        bool isPseudoColumn = Utilities.ParseBool(column.GetExtraInfo("IsPseudoColumn"), false);
        // A column whose IsPseudoColumn extra info parses as true is dropped unless it appears in
        // that filtered list. Ordinary columns are never dropped here.
        if (isPseudoColumn && !SqlMetadataHelper.ContainsPseudoColumn(pseudoColumns, column.GetColumnName()))
        {
          continue;
        }
        // Mode 3 keeps only rows the list marks as key by position. Mode 4 keeps only rows with a
        // reference at that position. Both checks use the index i, so they rely on the list order
        // matching GetColumnAt.
        if (mode == 3)
        {
          if (!((ColumnInfoList)columns).IsKeyAt(i))
          {
            continue;
          }
        }
        else if (mode == 4 && !((ColumnInfoList)columns).HasReference(i))
        {
          continue;
        }
        row.SetStringField("CatalogName", column.GetCatalogName());
        row.SetStringField("SchemaName", column.GetSchemaName());
        row.SetStringField("TableName", column.GetTableName());
        row.SetStringField("ColumnName", column.GetColumnName());
        row.SetStringField("DataType", Convert.ToString(column.GetDataType()));
        row.SetStringField("DataTypeName", column.GetDataTypeName());
        // Size, scale and precision of -1 are left unset rather than written as -1, so the field
        // reads as missing.
        if (column.GetColumnSize() > -1)
        {
          row.SetStringField("Length", Convert.ToString(column.GetColumnSize()));
        }
        if (column.GetScale() > -1)
        {
          row.SetStringField("NumericScale", Convert.ToString(column.GetScale()));
        }
        row.SetStringField("IsNullable", Convert.ToString(column.GetIsNullable()));
        row.SetStringField("Description", column.GetDescription());
        row.SetStringField("Ordinal", Convert.ToString(column.GetOrdinal()));
        row.SetStringField("IsAutoIncrement", Convert.ToString(column.GetIsAutoIncrement()));
        row.SetStringField("IsGeneratedColumn", Convert.ToString(column.GetIsDbGenerated()));
        row.SetStringField("IsReadOnly", Convert.ToString(column.GetIsReadonly()));
        row.SetStringField("IsKey", Convert.ToString(column.GetIsKey()));
        if (column.GetPrecision() > -1)
        {
          row.SetStringField("NumericPrecision", Convert.ToString(column.GetPrecision()));
        }
        // Each CustomColumn adds an output field named by its Name, filled from the column's extra
        // info under the key in its Value. These names match the extra columns AddColumnColumns
        // appended to the layout.
        if (customColumns != null)
        {
          ItemEnumerator<CustomColumn> enumerator = customColumns.GetCursor();
          try
          {
            while (enumerator.MoveNext())
            {
              CustomColumn customColumn = enumerator.Current;
              row.SetStringField(customColumn.Name, column.GetExtraInfo(customColumn.Value));
            }
          }
          finally
          {
            if (enumerator != null)
            {
              ((IDisposable)enumerator).Dispose();
            }
          }
        }
        // IsHidden is written after the custom fields, so a custom column named IsHidden is
        // overwritten here.
        row.SetStringField("IsHidden", Convert.ToString(column.GetIsHidden()));
        // In mode 3 every surviving row is a key, so IsKey is forced to true and IsForeignKey to
        // false, whatever the column reported earlier.
        if (mode == 3)
        {
          row.SetStringField("IsKey", "true");
          row.SetStringField("IsForeignKey", "false");
        }
        // Modes 2 and 4 never add the base row through the else branch. A column contributes its
        // base row only in mode 2 when it is a key, plus one extra row per reference it holds.
        if (mode == 4 || mode == 2)
        {
          string reference;
          string foreignKeyName;
          string referencedCatalog;
          string referencedSchema;
          string referencedTable;
          string referencedColumn;
          Binding keyRow;
          SqlExpression item;
          SqlExpressionList expressions;
          SqlStatement statement;
          SqlTokenizer tokenizer;
          SqlExpression expression;
          // In mode 2 a key column first appears as itself with IsForeignKey false, before any
          // foreign-key rows for its references.
          if (mode == 2 && column.GetIsKey())
          {
            row.SetStringField("IsForeignKey", "false");
            rows.Add(row);
          }
          // The reference text is wrapped in parentheses so that a comma-separated list of several
          // references is read as one parenthesized expression.
          reference = column.GetReference();
          if (!Utilities.IsNullOrEmpty(reference))
          {
            reference = "(" + reference + ")";
            try
            {
              tokenizer = new SqlTokenizer(reference);
              statement = new SqlSelectStatement(null);
              // Any exception during tokenizing or from ExpressionChecker.q becomes the single
              // Reference value is invalid error, without the original message.
              expression = ExpressionChecker.q(tokenizer, statement);
            }
            catch (Exception)
            {
              throw new NamedException("ParseReference", ErrorFactory.f("Reference value is invalid.", new object[0]));
            }
            expressions = null;
            // A result that is not a SqlExpressionList is wrapped as a one-element list, so the
            // loop below handles one reference and many the same way.
            if (expression is SqlExpressionList)
            {
              expressions = (SqlExpressionList)expression;
            }
            else
            {
              SqlExpression[] single = new SqlExpression[1];
              single[0] = expression;
              expressions = new SqlExpressionList(single);
            }
            // Each reference item yields its own keyRow derived from row through WrapReader. The
            // five name variables are reset to empty strings on each pass, so nothing carries over
            // between items.
            SqlExpression[] items = expressions.GetExprList();
            for (int j = 0; j < items.Length; j++)
            {
              item = items[j];
              keyRow = ReaderFactory.WrapReader(row);
              foreignKeyName = "";
              referencedCatalog = "";
              referencedSchema = "";
              referencedTable = "";
              referencedColumn = "";
              // A criterion item supplies the foreign-key name from its left column and the target
              // from its right column. A bare column item supplies only the target. Any other item
              // type leaves all four targets empty.
              if (item is SqlCriteria)
              {
                SqlExpression left = ((SqlCriteria)item).GetLeft();
                if (left is SqlGeneralColumn)
                {
                  foreignKeyName = ((SqlGeneralColumn)left).GetColumnName();
                }
                SqlExpression right = ((SqlCriteria)item).GetRight();
                if (right is SqlGeneralColumn)
                {
                  SqlGeneralColumn rightColumn = (SqlGeneralColumn)right;
                  SqlTable tableRef = rightColumn.GetTable();
                  // A target column without a table qualifier is rejected, so a reference must
                  // name at least table.column.
                  if (tableRef == null)
                  {
                    throw new NamedException("ParseReference", ErrorFactory.f("Reference value is invalid.", new object[0]));
                  }
                  referencedCatalog = tableRef.GetCatalog();
                  referencedSchema = tableRef.GetSchema();
                  referencedTable = rightColumn.GetTableName();
                  referencedColumn = rightColumn.GetColumnName();
                }
              }
              else
              {
                // For a bare item such as Accounts.Id, referencedTable is Accounts,
                // referencedColumn is Id, and the foreign-key name is left empty to be generated
                // below.
                if (item is SqlGeneralColumn)
                {
                  SqlTable tableRef = ((SqlGeneralColumn)item).GetTable();
                  if (tableRef == null)
                  {
                    throw new NamedException("ParseReference", ErrorFactory.f("Reference value is invalid.", new object[0]));
                  }
                  referencedCatalog = tableRef.GetCatalog();
                  referencedSchema = tableRef.GetSchema();
                  referencedTable = ((SqlGeneralColumn)item).GetTableName();
                  referencedColumn = ((SqlGeneralColumn)item).GetColumnName();
                }
              }
              // Without an explicit name, one is built from the source column and the target. For
              // a source column Orders.AccountId referencing Accounts.Id with the multi-catalog
              // and multi-schema options off, the pieces passed in order are FK, _Orders,
              // _AccountId, _REF, _Accounts and _Id.
              if (Utilities.IsNullOrEmpty(foreignKeyName))
              {
                foreignKeyName = BuildForeignKeyName(column, referencedCatalog, referencedSchema, referencedTable, referencedColumn);
              }
              keyRow.SetStringField("IsKey", "false");
              keyRow.SetStringField("IsForeignKey", "true");
              keyRow.SetStringField("PrimaryKeyName", BuildPrimaryKeyName(referencedCatalog, referencedSchema, referencedTable, referencedColumn));
              keyRow.SetStringField("ForeignKeyName", foreignKeyName);
              // The connection's own catalog and schema replace only null values. The empty
              // strings set at the start of each pass are kept as they are.
              keyRow.SetStringField("ReferencedCatalogName", (referencedCatalog != null) ? referencedCatalog : connection.GetCatalogName());
              keyRow.SetStringField("ReferencedSchemaName", (referencedSchema != null) ? referencedSchema : connection.GetSchemaName());
              keyRow.SetStringField("ReferencedTableName", referencedTable);
              keyRow.SetStringField("ReferencedColumnName", referencedColumn);
              rows.Add(keyRow);
            }
          }
        }
        else
        {
          // Modes 1 and 3 reach this branch; each surviving column contributes exactly one row.
          rows.Add(row);
        }
      }
      ExpressionList<Binding> result = rows;
      return result;
    }

    /// <summary>
    /// Fetches procedures by exact names, then narrows by schemaPattern and procedurePattern.
    /// ExecuteQuery sets procedurePattern just before this call.
    /// </summary>
    private ExpressionList<Binding> GetProcedureRows(string catalog, string schema, string procedure)
    {
      ProcedureInfoList procedures = connection.GetProcedureSet(catalog, schema, procedure);
      if (Utilities.HasEscapedPercent(schemaPattern, null) && schemaPattern != null)
      {
        procedures.Filter(5, schemaPattern, "SchemaName");
      }
      if (Utilities.HasEscapedPercent(procedurePattern, null) && procedurePattern != null)
      {
        procedures.Filter(5, procedurePattern, "ProcedureName");
      }
      ExpressionList<Binding> rows = new ExpressionList<Binding>();
      for (int i = 0; i < procedures.Count(); i++)
      {
        Binding row = ReaderFactory.CreateReader();
        SpInfo procedureInfo = procedures.ProcedureAt(i);
        row.SetStringField("CatalogName", procedureInfo.GetCatalogName());
        row.SetStringField("SchemaName", procedureInfo.GetSchemaName());
        row.SetStringField("ProcedureName", procedureInfo.GetProcedureName());
        row.SetStringField("Description", procedureInfo.GetDescription());
        rows.Add(row);
      }
      ExpressionList<Binding> result = rows;
      return result;
    }

    /// <summary>
    /// Same fetch-then-filter pattern for parameters. columnPattern from the WHERE clause narrows
    /// by the ColumnName field, which is where each parameter's name is written.
    /// </summary>
    private ExpressionList<Binding> GetProcedureParameterRows(string catalog, string schema, string procedure)
    {
      ParameterInfoList procedureParameters = connection.GetProcedureParameterSet(catalog, schema, procedure);
      if (Utilities.HasEscapedPercent(schemaPattern, null) && schemaPattern != null)
      {
        procedureParameters.Filter(5, schemaPattern, "SchemaName");
      }
      if (Utilities.HasEscapedPercent(procedurePattern, null) && procedurePattern != null)
      {
        procedureParameters.Filter(5, procedurePattern, "ProcedureName");
      }
      if (Utilities.HasEscapedPercent(columnPattern, null) && columnPattern != null)
      {
        procedureParameters.Filter(5, columnPattern, "ColumnName");
      }
      ExpressionList<Binding> rows = new ExpressionList<Binding>();
      for (int i = 0; i < procedureParameters.Count(); i++)
      {
        Binding row = ReaderFactory.CreateReader();
        SpParameterInfo parameterInfo = procedureParameters.ParameterAt(i);
        row.SetStringField("CatalogName", parameterInfo.GetCatalogName());
        row.SetStringField("SchemaName", parameterInfo.GetSchemaName());
        row.SetStringField("ProcedureName", parameterInfo.GetProcedureName());
        row.SetStringField("ColumnName", parameterInfo.GetParameterName());
        // Direction, DataType, precision, size, scale, nullability and ordinal are all written as
        // strings through Convert.ToString, matching the all-string rows built elsewhere.
        row.SetStringField("Direction", Convert.ToString(parameterInfo.GetParamType()));
        row.SetStringField("DataType", Convert.ToString(parameterInfo.GetDataType()));
        row.SetStringField("DataTypeName", parameterInfo.GetDataTypeName());
        row.SetStringField("NumericPrecision", Convert.ToString(parameterInfo.GetPrecision()));
        row.SetStringField("Length", Convert.ToString(parameterInfo.GetColumnSize()));
        row.SetStringField("NumbericScale", Convert.ToString(parameterInfo.GetScale()));
        row.SetStringField("IsNullable", Convert.ToString(parameterInfo.GetIsNullable()));
        row.SetStringField("Description", parameterInfo.GetDescription());
        row.SetStringField("Ordinal", Convert.ToString(parameterInfo.GetOrdinal()));
        rows.Add(row);
      }
      ExpressionList<Binding> result = rows;
      return result;
    }

    /// <summary>
    /// Builds one row per cache entry that QueryCache.FindEntries returns for the given connection
    /// id and entry id, either of which may be null.
    /// </summary>
    private ExpressionList<Binding> GetQueryStatsRows(string connectionId, string id)
    {
      ExpressionList<Binding> rows = new ExpressionList<Binding>();
      CacheEntry2[] entries = QueryCache.FindEntries(connectionId, id);
      CacheEntry2[] items = entries;
      for (int i = 0; i < items.Length; i++)
      {
        CacheEntry2 entry = items[i];
        rows.Add(CreateQueryStatsRow(entry));
      }
      ExpressionList<Binding> result = rows;
      return result;
    }

    /// <summary>
    /// Maps a cache entry onto the query-stats fields: Id, DataSource as ConnectionId,
    /// OriginalQuery as Sql, Enabled as IsRunning, Options as the formatted StartTime and Hits as
    /// AffectedRows.
    /// </summary>
    private static Binding CreateQueryStatsRow(CacheEntry2 entry)
    {
      Binding row = ReaderFactory.CreateReader();
      row.SetStringField("Id", entry.Id);
      row.SetStringField("ConnectionId", entry.DataSource);
      row.SetStringField("Sql", entry.OriginalQuery);
      row.SetStringField("IsRunning", entry.Enabled ? "true" : "false");
      // StartTime is null when the entry has no Options value; otherwise it is formatted with the
      // fixed pattern yyyy-MM-dd HH:mm:ss.
      row.SetStringField("StartTime", (entry.Options == null) ? null : entry.Options.Format("yyyy-MM-dd HH:mm:ss"));
      row.SetStringField("AffectedRows", Convert.ToString(entry.Hits));
      Binding result = row;
      return result;
    }

    /// <summary>
    /// Every layout getter follows the same pattern: create the static list inside the lock if it
    /// is still null, then wrap its ToTypedArray result in a new ColumnInfoCollection for the
    /// caller.
    /// </summary>
    private ColumnInfoCollection GetCatalogColumns()
    {
      lock (syncRoot)
      {
        if (catalogColumns == null)
        {
          catalogColumns = new ExpressionList<ColumnInfo>();
          int ordinal = 0;
          // ordinal++ numbers columns 0, 1, 2 in the order they are added, so inserting a column
          // shifts every later ordinal.
          catalogColumns.Add(SqlMetadataHelper.CreateColumnFull(null, null, null, "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        }
      }
      ColumnInfoCollection result = new ColumnInfoCollection(catalogColumns.ToTypedArray(typeof(ColumnInfo)));
      return result;
    }

    /// <summary>
    /// The catalog of the first call is stored in both cached columns; catalogs passed on later
    /// calls do not change them.
    /// </summary>
    private ColumnInfoCollection GetSchemaColumns(string catalog)
    {
      lock (syncRoot)
      {
        if (schemaColumns == null)
        {
          schemaColumns = new ExpressionList<ColumnInfo>();
          int ordinal = 0;
          schemaColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, null, null, "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          schemaColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, null, null, "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        }
      }
      ColumnInfoCollection result = new ColumnInfoCollection(schemaColumns.ToTypedArray(typeof(ColumnInfo)));
      return result;
    }

    /// <summary>
    /// Same six columns as the views layout. IsUpdateable is a boolean of size 3, filled by the
    /// IsUpdateable helper for each row.
    /// </summary>
    private ColumnInfoCollection GetTablesViewsColumns(string catalog, string schema, string table)
    {
      lock (syncRoot)
      {
        if (tablesViewsColumns == null)
        {
          tablesViewsColumns = new ExpressionList<ColumnInfo>();
          int ordinal = 0;
          tablesViewsColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          tablesViewsColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          tablesViewsColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "TableName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          tablesViewsColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "TableType", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          tablesViewsColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "Description", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          tablesViewsColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "IsUpdateable", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
        }
      }
      ColumnInfoCollection result = new ColumnInfoCollection(tablesViewsColumns.ToTypedArray(typeof(ColumnInfo)));
      return result;
    }

    private ColumnInfoCollection GetTablesColumns(string catalog, string schema, string table)
    {
      lock (syncRoot)
      {
        if (tablesColumns == null)
        {
          tablesColumns = new ExpressionList<ColumnInfo>();
          int ordinal = 0;
          tablesColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          tablesColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          tablesColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "TableName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          tablesColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "TableType", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          // The Description column here differs from the other layouts by passing true in the
          // position where the rest pass null.
          tablesColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "Description", "512", ordinal++, "string", false, true, "true", "", "", "", false, null, false));
        }
      }
      ColumnInfoCollection result = new ColumnInfoCollection(tablesColumns.ToTypedArray(typeof(ColumnInfo)));
      return result;
    }

    private ColumnInfoCollection GetViewsColumns(string catalog, string schema, string table)
    {
      lock (syncRoot)
      {
        if (viewsColumns == null)
        {
          viewsColumns = new ExpressionList<ColumnInfo>();
          int ordinal = 0;
          viewsColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          viewsColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          viewsColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "TableName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          viewsColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "TableType", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          viewsColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "Description", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          viewsColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "IsUpdateable", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
        }
      }
      ColumnInfoCollection result = new ColumnInfoCollection(viewsColumns.ToTypedArray(typeof(ColumnInfo)));
      return result;
    }

    /// <summary>
    /// The custom column list is parsed before the shared column list is built, because
    /// AddColumnColumns appends one layout entry per custom column.
    /// </summary>
    private ColumnInfoCollection GetTableColumnColumns(string catalog, string schema, string table)
    {
      lock (syncRoot)
      {
        if (tableColumnColumns == null)
        {
          tableColumnColumns = new ExpressionList<ColumnInfo>();
          if (customTableColumns == null)
          {
            try
            {
              customTableColumns = ParseCustomColumns(DbOptions.CustomizedSysTableColumns);
            }
            catch (Exception ex)
            {
              // A parse failure is rethrown as a NamedException that carries the original message.
              throw new NamedException(null, Utilities.GetMessage(ex));
            }
          }
          // Table columns and view columns share one builder, so the fixed part of both layouts
          // always matches the fields GetColumnRows writes.
          AddColumnColumns(tableColumnColumns, catalog, schema, table, customTableColumns);
        }
      }
      ColumnInfoCollection result = new ColumnInfoCollection(tableColumnColumns.ToTypedArray(typeof(ColumnInfo)));
      return result;
    }

    private ColumnInfoCollection GetViewColumnColumns(string catalog, string schema, string table)
    {
      lock (syncRoot)
      {
        if (viewColumnColumns == null)
        {
          viewColumnColumns = new ExpressionList<ColumnInfo>();
          if (customViewColumns == null)
          {
            try
            {
              customViewColumns = ParseCustomColumns(DbOptions.CustomizedSysViewColumns);
            }
            catch (Exception ex)
            {
              throw new NamedException(null, Utilities.GetMessage(ex));
            }
          }
          AddColumnColumns(viewColumnColumns, catalog, schema, table, customViewColumns);
        }
      }
      ColumnInfoCollection result = new ColumnInfoCollection(viewColumnColumns.ToTypedArray(typeof(ColumnInfo)));
      return result;
    }

    /// <summary>
    /// Appends the 17 fixed columns at ordinals 0 to 16, then one 255-character string column per
    /// custom entry from ordinal 17 on. The names must match the SetStringField keys in
    /// GetColumnRows, or the rows will not line up with the layout.
    /// </summary>
    private static void AddColumnColumns(ExpressionList<ColumnInfo> target, string catalog, string schema, string table, ExpressionList<CustomColumn> customColumns)
    {
      int ordinal = 0;
      target.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
      target.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
      target.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "TableName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
      target.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "ColumnName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
      target.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "DataType", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
      target.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "DataTypeName", "32", ordinal++, "string", false, true, null, "", "", "", false, null, false));
      target.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "Length", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
      target.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "NumericScale", "5", ordinal++, "int", false, true, null, "", "", "", false, null, false));
      target.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "IsNullable", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
      target.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "Description", "1024", ordinal++, "string", false, true, null, "", "", "", false, null, false));
      target.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "Ordinal", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
      target.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "IsAutoIncrement", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
      target.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "IsGeneratedColumn", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
      target.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "IsReadOnly", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
      target.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "IsKey", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
      target.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "NumericPrecision", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
      target.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "IsHidden", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
      if (customColumns != null)
      {
        ItemEnumerator<CustomColumn> enumerator = customColumns.GetCursor();
        try
        {
          while (enumerator.MoveNext())
          {
            CustomColumn customColumn = enumerator.Current;
            // Custom columns are always typed as strings, since their values come straight from
            // column extra info.
            target.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, customColumn.Name, "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          }
        }
        finally
        {
          if (enumerator != null)
          {
            ((IDisposable)enumerator).Dispose();
          }
        }
      }
    }

    /// <summary>
    /// Layout for sys_identity; the four names match the fields GetIdentityRows writes into each
    /// row.
    /// </summary>
    private ColumnInfoCollection GetIdentityColumns(string catalog, string schema, string table)
    {
      lock (syncRoot)
      {
        if (identityColumns == null)
        {
          identityColumns = new ExpressionList<ColumnInfo>();
          int ordinal = 0;
          identityColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "Id", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          identityColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "Batch", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          identityColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "Operation", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          identityColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "Message", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        }
      }
      ColumnInfoCollection result = new ColumnInfoCollection(identityColumns.ToTypedArray(typeof(ColumnInfo)));
      return result;
    }

    /// <summary>
    /// Type and OrdinalPosition are declared as short, while the other index fields are strings or
    /// booleans.
    /// </summary>
    private ColumnInfoCollection GetIndexColumns(string catalog, string schema, string table)
    {
      lock (syncRoot)
      {
        if (indexColumns == null)
        {
          indexColumns = new ExpressionList<ColumnInfo>();
          int ordinal = 0;
          indexColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          indexColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          indexColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "TableName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          indexColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "IndexName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          indexColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "ColumnName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          indexColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "IsUnique", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
          indexColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "IsPrimary", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
          indexColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "Type", "12", ordinal++, "short", false, true, null, "", "", "", false, null, false));
          indexColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "SortOrder", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          indexColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "OrdinalPosition", "12", ordinal++, "short", false, true, null, "", "", "", false, null, false));
        }
      }
      ColumnInfoCollection result = new ColumnInfoCollection(indexColumns.ToTypedArray(typeof(ColumnInfo)));
      return result;
    }

    private ColumnInfoCollection GetProcedureColumns(string catalog, string schema, string table)
    {
      lock (syncRoot)
      {
        if (procedureColumns == null)
        {
          procedureColumns = new ExpressionList<ColumnInfo>();
          int ordinal = 0;
          procedureColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          procedureColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          procedureColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "ProcedureName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          procedureColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "Description", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        }
      }
      ColumnInfoCollection result = new ColumnInfoCollection(procedureColumns.ToTypedArray(typeof(ColumnInfo)));
      return result;
    }

    /// <summary>
    /// The parameter layout lists NumericPrecision before Length, and ordinals follow this list
    /// rather than the order in which GetProcedureParameterRows writes its fields.
    /// </summary>
    private ColumnInfoCollection GetProcedureParameterColumns(string catalog, string schema, string table)
    {
      lock (syncRoot)
      {
        if (procedureParameterColumns == null)
        {
          procedureParameterColumns = new ExpressionList<ColumnInfo>();
          int ordinal = 0;
          procedureParameterColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          procedureParameterColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          procedureParameterColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "ProcedureName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          procedureParameterColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "ColumnName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          procedureParameterColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "Direction", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
          procedureParameterColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "DataType", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
          procedureParameterColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "DataTypeName", "32", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          procedureParameterColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "NumericPrecision", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
          procedureParameterColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "Length", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
          procedureParameterColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "NumbericScale", "5", ordinal++, "int", false, true, null, "", "", "", false, null, false));
          procedureParameterColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "IsNullable", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
          procedureParameterColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "Description", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          procedureParameterColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "Ordinal", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
        }
      }
      ColumnInfoCollection result = new ColumnInfoCollection(procedureParameterColumns.ToTypedArray(typeof(ColumnInfo)));
      return result;
    }

    private ColumnInfoCollection GetKeyColumnColumns(string catalog, string schema, string table)
    {
      lock (syncRoot)
      {
        if (keyColumnColumns == null)
        {
          keyColumnColumns = new ExpressionList<ColumnInfo>();
          int ordinal = 0;
          keyColumnColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          keyColumnColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          keyColumnColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "TableName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          keyColumnColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "ColumnName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          keyColumnColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "IsKey", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
          keyColumnColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "IsForeignKey", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
          keyColumnColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "PrimaryKeyName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          keyColumnColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "ForeignKeyName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          keyColumnColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "ReferencedCatalogName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          keyColumnColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "ReferencedSchemaName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          keyColumnColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "ReferencedTableName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          keyColumnColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "ReferencedColumnName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        }
      }
      ColumnInfoCollection result = new ColumnInfoCollection(keyColumnColumns.ToTypedArray(typeof(ColumnInfo)));
      return result;
    }

    /// <summary>
    /// Nine columns matching the fields of the connection property rows; Required is the only
    /// boolean.
    /// </summary>
    private ColumnInfoCollection GetConnectionPropertyColumns(string catalog, string schema, string table)
    {
      lock (syncRoot)
      {
        if (connectionPropertyColumns == null)
        {
          connectionPropertyColumns = new ExpressionList<ColumnInfo>();
          int ordinal = 0;
          connectionPropertyColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "Name", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          connectionPropertyColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "ShortDescription", "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          connectionPropertyColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "Type", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          connectionPropertyColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "Values", "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          connectionPropertyColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "Default", "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          connectionPropertyColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "Category", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          connectionPropertyColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "Required", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
          connectionPropertyColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "Value", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          connectionPropertyColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "IsSessionProperty", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        }
      }
      ColumnInfoCollection result = new ColumnInfoCollection(connectionPropertyColumns.ToTypedArray(typeof(ColumnInfo)));
      return result;
    }

    /// <summary>
    /// The two column names are upper case, matching the NAME and VALUE keys used by
    /// CreateSqlInfoRow.
    /// </summary>
    private ColumnInfoCollection GetSqlInfoColumns(string catalog, string schema, string table)
    {
      lock (syncRoot)
      {
        if (sqlInfoColumns == null)
        {
          sqlInfoColumns = new ExpressionList<ColumnInfo>();
          int ordinal = 0;
          sqlInfoColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "NAME", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          sqlInfoColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "VALUE", "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        }
      }
      ColumnInfoCollection result = new ColumnInfoCollection(sqlInfoColumns.ToTypedArray(typeof(ColumnInfo)));
      return result;
    }

    /// <summary>
    /// Here Id is the only column that passes true in the argument position right after the type,
    /// and IsRunning and AffectedRows pass false in the position after that.
    /// </summary>
    private ColumnInfoCollection GetQueryStatsColumns(string catalog, string schema, string table)
    {
      lock (syncRoot)
      {
        if (queryStatsColumns == null)
        {
          queryStatsColumns = new ExpressionList<ColumnInfo>();
          int ordinal = 0;
          queryStatsColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "Id", "255", ordinal++, "string", true, true, null, "", "", "", false, null, false));
          queryStatsColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "Sql", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          queryStatsColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "StartTime", "255", ordinal++, "timestamp", false, true, null, "", "", "", false, null, false));
          queryStatsColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "IsRunning", "3", ordinal++, "boolean", false, false, null, "", "", "", false, null, false));
          queryStatsColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "AffectedRows", "255", ordinal++, "long", false, false, null, "", "", "", false, null, false));
        }
      }
      ColumnInfoCollection result = new ColumnInfoCollection(queryStatsColumns.ToTypedArray(typeof(ColumnInfo)));
      return result;
    }

    /// <summary>
    /// Two columns, Name and Value, matching CreateOptionRow.
    /// </summary>
    private ColumnInfoCollection GetOptionColumns(string catalog, string schema, string table)
    {
      lock (syncRoot)
      {
        if (optionColumns == null)
        {
          optionColumns = new ExpressionList<ColumnInfo>();
          int ordinal = 0;
          optionColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "Name", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
          optionColumns.Add(SqlMetadataHelper.CreateColumnFull(catalog, schema, table, "Value", "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        }
      }
      ColumnInfoCollection result = new ColumnInfoCollection(optionColumns.ToTypedArray(typeof(ColumnInfo)));
      return result;
    }

    /// <summary>
    /// Reads the option as an array of name = value definitions, one per entry. For a definition
    /// whose tokens are Owner, = and OwnerInfo, the result is a CustomColumn with Name Owner and
    /// Value OwnerInfo.
    /// </summary>
    private ExpressionList<CustomColumn> ParseCustomColumns(DbOptions option)
    {
      string[] definitions = MySqlDbOptions.optionBuilder.GetConfigAsStringArray(option);
      // A missing option gives an empty list, so the layouts then carry only their fixed columns.
      if (definitions == null)
      {
        return new ExpressionList<CustomColumn>();
      }
      ExpressionList<CustomColumn> customColumns = new ExpressionList<CustomColumn>();
      string[] items = definitions;
      for (int i = 0; i < items.Length; i++)
      {
        string definition = items[i];
        SqlTokenizer tokenizer = new SqlTokenizer(definition);
        string name = tokenizer.NextToken().Value;
        // EnsureNextToken requires the = sign after the name; any tokens left after the value make
        // the whole definition invalid.
        tokenizer.EnsureNextToken("=");
        string value = tokenizer.NextToken().Value;
        if (!tokenizer.EOF())
        {
          throw new NamedException("ParseReference", ErrorFactory.f("CustomizedSysTableOrViewColumns value is invalid.", new object[0]));
        }
        // Definitions with an empty name or value are silently dropped instead of raising an
        // error.
        if (!Utilities.IsNullOrEmpty(name) && !Utilities.IsNullOrEmpty(value))
        {
          customColumns.Add(new CustomColumn(name, value));
        }
      }
      ExpressionList<CustomColumn> result = customColumns;
      return result;
    }

    /// <summary>
    /// Returns a new list holding the rows of source whose named field matches value. Only LIKE and
    /// = are recognised; any other operator, such as &gt;, matches nothing and gives an empty list.
    /// The source list itself is never changed.
    /// </summary>
    private static ExpressionList<Binding> FilterRows(string columnName, string op, string value, ExpressionList<Binding> source)
    {
      ExpressionList<Binding> rows = new ExpressionList<Binding>();
      ItemEnumerator<Binding> enumerator = source.GetCursor();
      try
      {
        while (enumerator.MoveNext())
        {
          Binding row = enumerator.Current;
          string cellValue = row.GetString(columnName);
          // Rows with no value in the column never match, even when the filter could match an
          // empty value.
          if (cellValue != null)
          {
            bool matches = false;
            if (StringUtil.n(op, "LIKE"))
            {
              // The LIKE pattern is converted by Utilities.ConvertLikePattern before matching with
              // IsMatchIgnoreCase.
              matches = WildcardMatcher2.IsMatchIgnoreCase(cellValue, Utilities.ConvertLikePattern(value));
            }
            else
            {
              if (op.Equals("="))
              {
                matches = StringUtil.n(cellValue, value);
              }
            }
            if (matches)
            {
              rows.Add(row);
            }
          }
        }
      }
      finally
      {
        if (enumerator != null)
        {
          ((IDisposable)enumerator).Dispose();
        }
      }
      ExpressionList<Binding> result = rows;
      return result;
    }

    /// <summary>
    /// Starts from the cached SQL info rows. Only a single comparison whose left side is a column
    /// narrows them; compound conditions such as AND or OR fall through and return every row.
    /// </summary>
    private static ExpressionList<Binding> GetSqlInfoRows(SqlConditionNode condition)
    {
      ExpressionList<Binding> rows = BuildSqlInfoRows();
      if (condition is SqlCriteria)
      {
        SqlCriteria criteria = (SqlCriteria)condition;
        if (criteria.GetLeft() is SqlGeneralColumn && criteria.GetOperatorAsString() != null && criteria.GetRight() != null)
        {
          try
          {
            // The right side is evaluated to a string and matched against the field named by the
            // resolved left column, for example NAME = 'COUNT' keeps only the COUNT row.
            ExpressionList<Binding> filtered = FilterRows(criteria.GetResolvedLeftName(), criteria.GetOperatorAsString(), criteria.GetRight().Evaluate().GetValueAsString(null), rows);
            return filtered;
          }
          catch (Exception ex)
          {
            // Any failure while filtering, including evaluating the right side, is rethrown as a
            // NamedException with an empty name.
            throw new NamedException("", ErrorFormatter.k(ex));
          }
        }
      }
      ExpressionList<Binding> result = rows;
      return result;
    }

    /// <summary>
    /// Same filtering rules as GetSqlInfoRows, applied to the cached option rows.
    /// </summary>
    private static ExpressionList<Binding> GetOptionRows(SqlConditionNode condition)
    {
      ExpressionList<Binding> rows = BuildOptionRows();
      if (condition is SqlCriteria)
      {
        SqlCriteria criteria = (SqlCriteria)condition;
        if (criteria.GetLeft() is SqlGeneralColumn && criteria.GetOperatorAsString() != null && criteria.GetRight() != null)
        {
          try
          {
            ExpressionList<Binding> filtered = FilterRows(criteria.GetResolvedLeftName(), criteria.GetOperatorAsString(), criteria.GetRight().Evaluate().GetValueAsString(null), rows);
            return filtered;
          }
          catch (Exception ex)
          {
            throw new NamedException("", ErrorFormatter.k(ex));
          }
        }
      }
      ExpressionList<Binding> result = rows;
      return result;
    }

    /// <summary>
    /// Builds the capability rows once, in a fixed order from AGGREGATE_FUNCTIONS to
    /// TIMEDATE_FUNCTIONS. Feature support and configured values are read only on this first build,
    /// so later changes are not reflected.
    /// </summary>
    private static ExpressionList<Binding> BuildSqlInfoRows()
    {
      lock (syncRoot)
      {
        if (sqlInfoRows == null)
        {
          sqlInfoRows = new ExpressionList<Binding>();
          string aggregates = "";
          // Without the aggs feature, AGGREGATE_FUNCTIONS is an empty string rather than NO.
          if (IsSupported("aggs"))
          {
            aggregates = "AVG, COUNT, MAX, MIN, SUM, DISTINCT";
          }
          sqlInfoRows.Add(CreateSqlInfoRow("AGGREGATE_FUNCTIONS", aggregates));
          sqlInfoRows.Add(CreateSqlInfoRow("COUNT", IsSupported("count") ? "YES" : "NO"));
          // Quote characters come from configuration, with [ and ] as the defaults.
          sqlInfoRows.Add(CreateSqlInfoRow("IDENTIFIER_QUOTE_OPEN_CHAR", MySqlDbOptions.optionBuilder.GetConfigAsString(DbOptions.IdentifierOpenQuote, "[")));
          sqlInfoRows.Add(CreateSqlInfoRow("IDENTIFIER_QUOTE_CLOSE_CHAR", MySqlDbOptions.optionBuilder.GetConfigAsString(DbOptions.IdentifierCloseQuote, "]")));
          TextBuilder operators = new TextBuilder();
          // A null operator array leaves SUPPORTED_OPERATORS empty; otherwise the entries are
          // added with a comma and a space before each one after the first.
          if (GetSupportedOperators() != null)
          {
            string[] items = GetSupportedOperators();
            for (int i = 0; i < items.Length; i++)
            {
              string op = items[i];
              if (operators.W() > 0)
              {
                operators.TO(", ");
              }
              operators.TO(op);
            }
          }
          sqlInfoRows.Add(CreateSqlInfoRow("SUPPORTED_OPERATORS", operators.ToString()));
          // GROUP_BY is NO without groupby. With it, the base is NO_RELATION or EQUALS_SELECT, and
          // groupbycollate appends SQL_GB_COLLATE. For example, groupby plus groupbycollate
          // without groupbynorelation gives EQUALS_SELECT, SQL_GB_COLLATE.
          string groupBy = "NO";
          if (IsSupported("groupby"))
          {
            groupBy = "";
            if (IsSupported("groupbynorelation"))
            {
              groupBy = "NO_RELATION";
            }
            else
            {
              groupBy = "EQUALS_SELECT";
            }
            if (IsSupported("groupbycollate"))
            {
              groupBy += ", SQL_GB_COLLATE";
            }
          }
          sqlInfoRows.Add(CreateSqlInfoRow("GROUP_BY", groupBy));
          string joins = "";
          // joins takes precedence over joinsfull, so when both are supported the shorter list is
          // reported.
          if (IsSupported("joins"))
          {
            joins = "LEFT, RIGHT, FULL, INNER";
          }
          else
          {
            if (IsSupported("joinsfull"))
            {
              joins = "NESTED, LEFT, RIGHT, INNER, NOT_ORDERED, ALL_COMPARISON_OPS";
            }
          }
          // OJ_CAPABILITIES and OUTER_JOINS read NO only when neither join feature is supported.
          sqlInfoRows.Add(CreateSqlInfoRow("OJ_CAPABILITIES", (IsSupported("joins") || IsSupported("joinsfull")) ? joins : "NO"));
          sqlInfoRows.Add(CreateSqlInfoRow("OUTER_JOINS", (IsSupported("joins") || IsSupported("joinsfull")) ? "YES" : "NO"));
          string subqueries = "";
          // subqueries likewise takes precedence over subqueriesfull, and SUBQUERIES reads NO only
          // when neither is supported.
          if (IsSupported("subqueries"))
          {
            subqueries = "COMPARISON, EXISTS, IN";
          }
          else
          {
            if (IsSupported("subqueriesfull"))
            {
              subqueries = "COMPARISON, EXISTS, IN, CORRELATED_SUBQUERIES, QUANTIFIED";
            }
          }
          sqlInfoRows.Add(CreateSqlInfoRow("SUBQUERIES", (IsSupported("subqueries") || IsSupported("subqueriesfull")) ? subqueries : "NO"));
          sqlInfoRows.Add(CreateSqlInfoRow("STRING_FUNCTIONS", GetStringFunctions()));
          sqlInfoRows.Add(CreateSqlInfoRow("NUMERIC_FUNCTIONS", GetNumericFunctions()));
          sqlInfoRows.Add(CreateSqlInfoRow("TIMEDATE_FUNCTIONS", GetTimeDateFunctions()));
        }
      }
      ExpressionList<Binding> result = sqlInfoRows;
      return result;
    }

    /// <summary>
    /// Builds one row for each DbOptions value whose configured object is not null, under the
    /// option's enum name. The set is frozen after the first build.
    /// </summary>
    private static ExpressionList<Binding> BuildOptionRows()
    {
      lock (syncRoot)
      {
        if (optionRows == null)
        {
          optionRows = new ExpressionList<Binding>();
          System.Array options = Enum.GetValues(typeof(DbOptions));
          if (options != null)
          {
            for (int i = 0; i < options.Length; i++)
            {
              DbOptions option = (DbOptions)options.GetValue(i);
              object value = MySqlDbOptions.optionBuilder.GetConfigAsObject(option);
              if (value != null)
              {
                // Strings, booleans and integers use ToString, so a boolean option shows as True
                // or False.
                if (value is string || value is bool || value is int)
                {
                  optionRows.Add(CreateOptionRow(Enum.GetName(typeof(DbOptions), option), value.ToString()));
                }
                else
                {
                  // String arrays become one value: a comma is added before every item after the
                  // first. Values of any other type are left out entirely.
                  if (value is string[])
                  {
                    TextBuilder joined = new TextBuilder();
                    string[] items = (string[])value;
                    int j = 0;
                    while (j < items.Length)
                    {
                      if (j > 0)
                      {
                        joined.TO(",");
                      }
                      joined.TO(items[j]);
                      j++;
                    }
                    optionRows.Add(CreateOptionRow(Enum.GetName(typeof(DbOptions), option), joined.ToString()));
                  }
                }
              }
            }
          }
        }
      }
      ExpressionList<Binding> result = optionRows;
      return result;
    }

    /// <summary>
    /// A non-empty StringFunctions option replaces the default list completely. Each
    /// comma-separated entry is trimmed and upper-cased, so an entry " substr" contributes SUBSTR.
    /// </summary>
    private static string GetStringFunctions()
    {
      string configured = MySqlDbOptions.optionBuilder.GetConfigAsString(DbOptions.StringFunctions);
      if (!Utilities.IsNullOrEmpty(configured))
      {
        TextBuilder functions = new TextBuilder();
        string[] items = Utilities.SplitChar(configured, ',');
        for (int i = 0; i < items.Length; i++)
        {
          string item = items[i];
          string name = item.Trim();
          if (functions.W() > 0)
          {
            functions.TO(",");
          }
          functions.TO(name.ToUpper());
        }
        string text = functions.ToString();
        string result = text;
        return result;
      }
      else
      {
        // Used when the option is empty or missing.
        string defaults = "ASCII,CHAR,CONCAT,LEFT,LTRIM,REPLACE,RIGHT,RTRIM,SOUNDEX,SPACE,SUBSTRING";
        return defaults;
      }
    }

    /// <summary>
    /// Same rules as GetStringFunctions, driven by the NumericFunctions option, with its own
    /// default list.
    /// </summary>
    private static string GetNumericFunctions()
    {
      string configured = MySqlDbOptions.optionBuilder.GetConfigAsString(DbOptions.NumericFunctions);
      if (!Utilities.IsNullOrEmpty(configured))
      {
        TextBuilder functions = new TextBuilder();
        string[] items = Utilities.SplitChar(configured, ',');
        for (int i = 0; i < items.Length; i++)
        {
          string item = items[i];
          string name = item.Trim();
          if (functions.W() > 0)
          {
            functions.TO(",");
          }
          functions.TO(name.ToUpper());
        }
        string text = functions.ToString();
        string result = text;
        return result;
      }
      else
      {
        string defaults = "ABS,ACOS,ASIN,ATAN,CEILING,COS,COT,DEGREES,EXP,FLOOR,LOG,LOG10,PI,POWER,RADIANS,RAND,ROUND,SIGN,SIN,SQRT,TAN";
        return defaults;
      }
    }

    /// <summary>
    /// Same rules again for the TimeDateFunctions option, with a four-name default.
    /// </summary>
    private static string GetTimeDateFunctions()
    {
      string configured = MySqlDbOptions.optionBuilder.GetConfigAsString(DbOptions.TimeDateFunctions);
      if (!Utilities.IsNullOrEmpty(configured))
      {
        TextBuilder functions = new TextBuilder();
        string[] items = Utilities.SplitChar(configured, ',');
        for (int i = 0; i < items.Length; i++)
        {
          string item = items[i];
          string name = item.Trim();
          if (functions.W() > 0)
          {
            functions.TO(",");
          }
          functions.TO(name.ToUpper());
        }
        string text = functions.ToString();
        string result = text;
        return result;
      }
      else
      {
        string defaults = "CURRENT_DATE,CURRENT_TIMESTAMP,MONTH,YEAR";
        return defaults;
      }
    }

    /// <summary>
    /// Row shape for sys_sqlinfo; the keys must stay upper case to match that layout and the filter
    /// column names.
    /// </summary>
    private static Binding CreateSqlInfoRow(string name, string value)
    {
      Binding row = ReaderFactory.CreateReader();
      row.SetStringField("NAME", name);
      row.SetStringField("VALUE", value);
      Binding result = row;
      return result;
    }

    /// <summary>
    /// Row shape for sys_options, keyed Name and Value.
    /// </summary>
    private static Binding CreateOptionRow(string name, string value)
    {
      Binding row = ReaderFactory.CreateReader();
      row.SetStringField("Name", name);
      row.SetStringField("Value", value);
      Binding result = row;
      return result;
    }

    /// <summary>
    /// Returns whatever ConnectionDefaults.W yields for the feature key; BuildSqlInfoRows calls it
    /// for each capability it reports.
    /// </summary>
    private static bool IsSupported(string feature)
    {
      bool result = ConnectionDefaults.W(feature);
      return result;
    }

    /// <summary>
    /// Returns the text true or false. An empty tableType is replaced by the entry's own type. VIEW
    /// sets a default of false, and any other type a default of true. The entry's IsUpdateable
    /// extra info is then read with ParseBool using that default.
    /// </summary>
    private static string IsUpdateable(TableInfo tableInfo, string tableType)
    {
      if (Utilities.IsNullOrEmpty(tableType))
      {
        tableType = tableInfo.GetTableType();
      }
      bool defaultValue;
      if (Utilities.EqualsIgnoreCase("VIEW", tableType))
      {
        defaultValue = false;
      }
      else
      {
        defaultValue = true;
      }
      string result = Utilities.ParseBool(tableInfo.GetExtraInfo("IsUpdateable"), defaultValue) ? "true" : "false";
      return result;
    }

    /// <summary>
    /// The operator list comes straight from ConnectionDefaults.J and may be null, which
    /// BuildSqlInfoRows checks for.
    /// </summary>
    private static string[] GetSupportedOperators()
    {
      string[] operators = ConnectionDefaults.J();
      return operators;
    }

    /// <summary>
    /// Builds a generated foreign-key name: FK, the source column's catalog and schema when those
    /// options are on and the values are present, its table and column, then _REF and the target's
    /// parts in the same order.
    /// </summary>
    private static string BuildForeignKeyName(ColumnInfo column, string referencedCatalog, string referencedSchema, string referencedTable, string referencedColumn)
    {
      TextBuilder name = new TextBuilder();
      name.TO("FK");
      if (MySqlDbOptions.optionBuilder.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false) && !Utilities.IsNullOrEmpty(column.GetCatalogName()))
      {
        name.TO("_").TO(column.GetCatalogName());
      }
      if (MySqlDbOptions.optionBuilder.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas, false) && !Utilities.IsNullOrEmpty(column.GetSchemaName()))
      {
        name.TO("_").TO(column.GetSchemaName());
      }
      name.TO("_").TO(column.GetTableName());
      name.TO("_").TO(column.GetColumnName());
      name.TO("_REF");
      if (MySqlDbOptions.optionBuilder.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false) && !Utilities.IsNullOrEmpty(referencedCatalog))
      {
        name.TO("_").TO(referencedCatalog);
      }
      // The target schema piece is gated by the SupportsMultipleCatalogs option, as written.
      if (MySqlDbOptions.optionBuilder.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false) && !Utilities.IsNullOrEmpty(referencedSchema))
      {
        name.TO("_").TO(referencedSchema);
      }
      name.TO("_").TO(referencedTable);
      name.TO("_").TO(referencedColumn);
      string result = name.ToString();
      return result;
    }

    /// <summary>
    /// Builds PK followed by the optional catalog and schema, then table and column, all separated
    /// by underscores. For Accounts.Id with the options off, the pieces are PK, _Accounts and _Id.
    /// </summary>
    private static string BuildPrimaryKeyName(string catalog, string schema, string table, string column)
    {
      TextBuilder name = new TextBuilder();
      name.TO("PK");
      if (MySqlDbOptions.optionBuilder.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false) && !Utilities.IsNullOrEmpty(catalog))
      {
        name.TO("_").TO(catalog);
      }
      if (MySqlDbOptions.optionBuilder.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false) && !Utilities.IsNullOrEmpty(schema))
      {
        name.TO("_").TO(schema);
      }
      name.TO("_").TO(table);
      name.TO("_").TO(column);
      string result = name.ToString();
      return result;
    }

    /// <summary>
    /// Exact-value lookup: the same search as FindCriteriaValue, with keepPattern false.
    /// </summary>
    private string GetCriteriaValue(SqlQueryStatement select, string name, QueryParameterCollection parameters)
    {
      string value = FindCriteriaValue(select, name, parameters, false);
      return value;
    }

    /// <summary>
    /// Finds the WHERE value for a logical column name. A select column whose alias or name equals
    /// the requested name supplies both the real column name and the alias. The criteria are then
    /// searched by column name first, and by alias only if that finds nothing.
    /// </summary>
    private string FindCriteriaValue(SqlQueryStatement select, string name, QueryParameterCollection parameters, bool keepPattern)
    {
      string columnName = name;
      string alias = name;
      SqlCollectionEnum<SqlColumn> columns = select.GetColumns().GetEnumerator();
      try
      {
        while (columns.MoveNext())
        {
          SqlColumn column = columns.Current;
          // Only the first matching select column is used. With no match, both names stay equal to
          // the requested name and only one search happens.
          if (StringUtil.n(name, column.GetAlias()) || StringUtil.n(name, column.GetColumnName()))
          {
            columnName = column.GetColumnName();
            alias = column.GetAlias();
            break;
          }
        }
      }
      finally
      {
        if (columns != null)
        {
          ((IDisposable)columns).Dispose();
        }
      }
      string value = EvaluateCriteriaValue(select, columnName, parameters, keepPattern);
      string result;
      // For SELECT TableName AS tn with WHERE tn = 'x', the search by TableName finds nothing and
      // the second search by tn supplies x.
      if (value == null && !StringUtil.n(columnName, alias))
      {
        result = EvaluateCriteriaValue(select, alias, parameters, keepPattern);
      }
      else
      {
        result = value;
      }
      return result;
    }

    /// <summary>
    /// Returns the string value compared against the named column in the criteria, or null when
    /// there is no such comparison or its value is SQL NULL. keepPattern is passed to
    /// SchemaHelper.FindMatchingExpression unchanged.
    /// </summary>
    private string EvaluateCriteriaValue(SqlQueryStatement select, string name, QueryParameterCollection parameters, bool keepPattern)
    {
      SqlExpression expression = SchemaHelper.FindMatchingExpression(select.GetCriteria(), name, keepPattern);
      string result;
      if (expression == null)
      {
        result = null;
      }
      else
      {
        // When Asn1Codec.IntParser.B accepts the expression, it is handled as a query parameter:
        // its name is looked up in parameters and that parameter's string value is returned.
        if (Asn1Codec.IntParser.B(expression))
        {
          string parameterName = ((SqlValueExpression)expression).GetParameterName();
          QueryParameter parameter = SchemaHelper.FindParameterByName(parameters, parameterName);
          // A named parameter missing from the collection raises code 400 with the parameter name
          // in the message, instead of returning null.
          if (parameter == null)
          {
            int code = 400;
            string message = "Parameter {0} was not found in the parameter collection.";
            object[] args = new object[1];
            args[0] = ((SqlValueExpression)expression).GetParameterName();
            throw ErrorMessages7.CreateExceptionWithDetail(code, ErrorFactory.f(message, args));
          }
          result = parameter.GetValueAsString();
        }
        else
        {
          SqlValue value = expression.Evaluate();
          // A literal that evaluates to SQL NULL is treated like an absent criterion.
          if (value.GetValueType() == SqlValueType.NULL)
          {
            result = null;
          }
          else
          {
            result = value.GetValueAsString(null);
          }
        }
      }
      string text = result;
      return text;
    }

    /// <summary>
    /// Walks up the node parents starting above this object and returns the nearest StatementBase,
    /// or null when the chain ends first. The do-while ensures this object itself is never
    /// returned.
    /// </summary>
    private StatementBase GetParentStatement()
    {
      IDataNode node = this;
      do
      {
        node = node.GetParent();
      }
      while (node != null && !(node is StatementBase));
      StatementBase statement = (StatementBase)node;
      return statement;
    }

    /// <summary>
    /// Pairs an output field name with the column extra-info key whose value fills it; instances
    /// come only from ParseCustomColumns.
    /// </summary>
    private sealed class CustomColumn
    {
      public CustomColumn(string name, string value)
      {
        Name = name;
        Value = value;
      }

      public string Name;

      public string Value;
    }
  }
}
