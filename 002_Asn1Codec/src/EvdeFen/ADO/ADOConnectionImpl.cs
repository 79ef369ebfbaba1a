/*
 * Implements the ADO.NET connection surface on top of an inner server connection and answers
 * GetSchema-style metadata requests. ReadSchemaTable checks a collection name and its restriction
 * count against a static list of collection definitions. It then dispatches to a method for that
 * collection and converts the IResultSet it gets back into a DataTable. Most collections are read
 * by SelectProperties, which runs a LIKE-filtered "SELECT *" over a system table and attaches
 * column metadata described by a ColumnMapping array; fixed collections are built in memory by
 * ResultSetFromArray. Open and Close either go through a shared connection pool or open and close
 * the inner connection directly, while each instance keeps its own option table and lazily created
 * statement cache. Data-type rows and collection definitions are cached in static fields shared by
 * every instance of this class.
 */
namespace EvdeFen.ADO {
  using System;

  using System.Collections;
  using System.Collections.Generic;

  using System.Data;
  using System.Data.Common;
  using System.Text;

  using MelmeTro;

  using EvdeFen.Sql;
  using Asn1Codec;

  public abstract class ADOConnectionImpl : DbConnection, ILogSource, ConnectionSettings2 {

    /// <summary>
    /// Log level passed with every metadata call that is logged through InnerConnection.LogMessage.
    /// </summary>
    public const int METADATA_CALL_INFO = 5;

    /// <summary>
    /// One-row table of data source information, built by the first GetDataSourceInformation call
    /// and kept for the life of this instance.
    /// </summary>
    ObjectStack2 dataSourceInformation = null;
    /// <summary>
    /// Data-type rows, built once and shared by all instances; null means they have not been built
    /// yet.
    /// </summary>
    static ObjectStack2 sqlTypes = null;
    /// <summary>
    /// Static list of ColumnGroup definitions, one per supported schema collection, filled on
    /// demand by GetCollections.
    /// </summary>
    static ObjectStack2 safeCollections = null;

    /// <summary>
    /// Collections that ReadSchemaTable serves without first checking that the inner connection is
    /// open; RequiresConnection matches against them ignoring case.
    /// </summary>
    private static readonly string[] servicedRestrictions = new string[] {
      SchemaNames.DataSourceInformation,
      SchemaNames.ConnectionProperties,
      SchemaNames.Restrictions,
      SchemaNames.MetaDataCollections
    };

    /// <summary>
    /// Receives every message passed to ILogSource.Log; while it is null those messages are
    /// dropped.
    /// </summary>
    internal LogEventHandler LogHandler;

    /// <summary>
    /// Both handlers are called through DynamicInvoke with (this, TransformEventArgs), so a
    /// delegate with any other parameter list fails only at call time.
    /// </summary>
    internal Delegate TransformStartedHandler;
    internal Delegate TransformCompletedHandler;

    /// <summary>
    /// Connection that all queries, property lookups and pool calls go through; it starts as
    /// serverConn, and a pooled Open replaces it with the connection the pool hands out.
    /// </summary>
    internal ApiServerConnectionBase InnerConnection;
    /// <summary>
    /// Connection created by the constructor; it still refers to that object after Open swaps
    /// InnerConnection for a pooled connection.
    /// </summary>
    private ApiServerConnectionBase serverConn;
    /// <summary>
    /// Holds the option values written by ResolveConnectionOption (Attributes) and the statement
    /// cache created on first use (Signature).
    /// </summary>
    private DigestAlgorithmSet.SignerEntry connectionCache;

    internal abstract string ProductName();
    internal abstract string ProductVersion();

    public ADOConnectionImpl() {
      // The provider name from ProviderSettings selects the connection; InnerConnection refers to
      // this same object until a pooled Open replaces it.
      serverConn = new PooledConnection(ProviderSettings.ProviderName);
      // Attributes must exist before ResolveConnectionOption reads or writes it, so it is created
      // here rather than on first use.
      connectionCache.Attributes = new Hashtable();
      InnerConnection = serverConn;
    }

    internal Hashtable BuildAttributeTable() {
      // Flattens the attributes of the active session's last item into one table keyed by
      // attribute name; with no session, no items or an empty list, the table is empty.
      var props = new Hashtable();
      ResultSetWrapper session = InnerConnection.GetActiveSession();
      TypedList<MIRORELItem> items = session == null ? null : session.GetItems();
      if (items != null && items.Count != 0) {
        // Only the last item is read; attributes of earlier items never reach the table.
        MIRORELItem item = items[items.Count - 1];
        // The value list of the item's node decides which colon prefixes count as known, and only
        // known prefixes get a short alias below.
        var propertyNames = ((AttributeItem)(object)item).GetNode().GetValueList();
        var attrNames = new List<string>(item.ListAttrs());
        foreach (string attrName in item.ListAttrs()) {
          // Only the first colon splits, so "a:b:c" gives prefix "a" and short alias "b:c"; a name
          // with no colon has no alias.
          int indexOfColon = attrName.IndexOf(":");
          string subattr = null;
          if (indexOfColon > -1) {
            string prefix = attrName.Substring(0, indexOfColon);
            subattr = attrName.Substring(indexOfColon + 1);
            // An unknown prefix drops the short alias, so only the full attribute name is stored.
            if (!propertyNames.Contains(prefix)) {
              subattr = null;
            }
          }
          for (int j = 0; j < item.GetAttrCount(attrName); j++) {
            // A single value keeps the plain key; several values get "#1", "#2" suffixes. Example:
            // "ns:title" with two values, "ns" listed and no plain "title" attribute, gives
            // "title#1", "title#2", "ns:title#1" and "ns:title#2".
            if (item.GetAttrCount(attrName) == 1) {
              // The alias is skipped when another attribute already has that plain name, so the
              // plain attribute keeps the key.
              if (subattr != null && !attrNames.Contains(subattr)) {
                props.Add(subattr, item.GetAttr(attrName, j));
              }
              props.Add(attrName, item.GetAttr(attrName, j));
            } else {
              if (subattr != null && !attrNames.Contains(subattr)) {
                // Hashtable.Add throws on an existing key, which happens when two attributes share
                // an alias, e.g. "a:x" and "b:x" with both prefixes listed.
                props.Add(String.Format("{0}#{1}", subattr, (j + 1)), item.GetAttr(attrName, j));
              }
              props.Add(String.Format("{0}#{1}", attrName, (j + 1)), item.GetAttr(attrName, j));
            }
          }
        }
      }

      return props;
    }

    internal DataTable ReadSchemaTable(string collectionName, string[] restrictionValues) {
      // Collections listed in servicedRestrictions are answered without an open connection; any
      // other collection throws error 201 while the inner connection is closed.
      if (RequiresConnection(collectionName) && !InnerConnection.IsConnected()) {
        throw ApiExceptionFactory.CreateDbException(201, null, new object[0]);
      }
      // Rejects an unknown collection name, or more restriction values than that collection
      // defines, before any query runs.
      EndRestrictions(collectionName, restrictionValues);
      IResultSet ret = null;

      // A missing or empty list becomes a single null value so the collection methods can read
      // index 0; with their "fewer than three" branches this leaves every filter null, and all
      // rows match.
      if (restrictionValues == null || restrictionValues.Length == 0) {
        restrictionValues = new string[1];
      }
      try {
        if (StringUtil.AreEqual(collectionName, SchemaNames.Columns)) {
          ret = GetColumns(restrictionValues);
        } else if (StringUtil.AreEqual(collectionName, SchemaNames.ConnectionProperties)) {
          ret = GetConnectionProperties();
        } else if (StringUtil.AreEqual(collectionName, SchemaNames.DataSourceInformation)) {
          ret = GetDataSourceInformation();
        } else if (StringUtil.AreEqual(collectionName, SchemaNames.DataTypes)) {
          ret = GetDataTypes();
        } else if (StringUtil.AreEqual(collectionName, SchemaNames.ForeignKeys)) {
          ret = GetForeignKeys(restrictionValues);
        } else if (StringUtil.AreEqual(collectionName, SchemaNames.IndexColumns)) {
          ret = GetIndexColumns(restrictionValues);
        } else if (StringUtil.AreEqual(collectionName, SchemaNames.Indexes)) {
          ret = GetIndexes(restrictionValues);
        } else if (StringUtil.AreEqual(collectionName, SchemaNames.MetaDataCollections)) {
          ret = GetMetadataCollection();
        } else if (StringUtil.AreEqual(collectionName, SchemaNames.ProcedureParameters)) {
          ret = GetProcedureParameters(restrictionValues);
        } else if (StringUtil.AreEqual(collectionName, SchemaNames.Procedures)) {
          ret = GetProcedures(restrictionValues);
        } else if (StringUtil.AreEqual(collectionName, SchemaNames.ReservedWords)) {
          ret = GetReservedWords();
        } else if (StringUtil.AreEqual(collectionName, SchemaNames.Tables)) {
          ret = GetTables(restrictionValues);
        } else if (StringUtil.AreEqual(collectionName, SchemaNames.ViewColumns)) {
          ret = GetViewColumns(restrictionValues);
        } else if (StringUtil.AreEqual(collectionName, SchemaNames.Views)) {
          ret = GetViews(restrictionValues);
        } else if (StringUtil.AreEqual(collectionName, SchemaNames.Restrictions)) {
          ret = GetRestrictions();
        }

        // A dispatch that yields null, e.g. ProcedureParameters returning null, produces an empty
        // DataTable with no columns instead of an error.
        var schema = ret == null ? new DataTable() : SchemaInfo2.CreateSchemaTable(ret, collectionName);
        return schema;
      } catch (Exception ex) {
        // Failures from the dispatch and table building are rewrapped here; the connection and
        // restriction checks above sit outside the try and throw their own exceptions directly.
        throw ApiExceptionFactory.WrapException(ex);
      }
    }

    protected override void Dispose(bool disposing) {
      // Managed disposal only closes; with pooling on, this returns the connection to the pool
      // instead of closing it.
      if (disposing) {
        Close();
      }

      base.Dispose(disposing);
    }


    /// <summary>
    /// Opens a database connection with the settings specified by the ConnectionString provider-specific
    /// </summary>
    public override void Open() {
      // The pooling flag is read from the inner connection's properties and defaults to false when
      // it is not set.
      if (StringUtil.ToBoolean(InnerConnection.GetConnectionProperty(ConnectionPool.UseConnectionPooling), false)) {
        ConnectionPool.Initialize(ProviderSettings.ProviderName);
        // The pool hands out a connection keyed by the connection string built from the current
        // settings; from here on every call uses it, while serverConn still refers to the
        // connection created by the constructor.
        InnerConnection = (ApiServerConnectionBase)ConnectionPool.Instance.Acquire(InnerConnection.BuildConnectionString(false, false));
        serverConn.RemovePropertiesNotMatching(null);
      } else {
        // Without pooling the existing inner connection opens itself and stays the same object.
        InnerConnection.OpenConnection();
      }
    }

    /// <summary>
    /// Closes the connection to the data source.
    /// </summary>
    public override void Close() {
      // The flag is read from InnerConnection, which after a pooled Open is the pooled connection,
      // not serverConn.
      if (StringUtil.ToBoolean(InnerConnection.GetConnectionProperty(ConnectionPool.UseConnectionPooling), false)) {
        // If the pool has no instance, nothing is released and the connection is left as it is.
        if (ConnectionPool.Instance != null) {
          ConnectionPool.Instance.ReleaseConn(InnerConnection);
        }
      } else {
        InnerConnection.CloseConnection();
      }
    }

    /// <summary>
    /// Just assert that the connection is not open.
    /// </summary>
    internal void EnsureConnectionStringEditable() {
      // Error 200 is raised whenever the inner connection reports itself connected, whatever
      // change was requested.
      if (InnerConnection.IsConnected()) {
        throw ApiExceptionFactory.CreateDbException(200, ErrorFactory2.Format("The connection string cannot be modified after the connection has been opened.", new object[0]), null);
      }
    }

    /// <summary>
    /// Performs a test against the data source using the current settings in the connection string.
    /// </summary>
    internal void TestConnection() {
      // Error 201 when closed; otherwise the inner connection runs its own check, which may throw.
      if (!InnerConnection.IsConnected()) {
        throw ApiExceptionFactory.CreateDbException(201, ApiExceptionFactory.FormatMessage("A connection must be opened before it can be tested.", new object[0]), new object[0]);
      }
      InnerConnection.VerifyConnection();
    }

    /// <summary>
    /// Reads or writes a named option: a bare option (no value) returns its current value, and an
    /// option with a value stores it and returns an empty string. "Timeout" and
    /// "FlatProcedureResults" go to the inner connection; every other name is kept in
    /// connectionCache.Attributes.
    /// </summary>
    internal string ResolveConnectionOption(ConnectionOptions7 queryOptions) {
      if (queryOptions.MatchesName("Timeout")) {
        if (queryOptions.IsBare()) {
          // The current timeout in seconds is returned as text.
          return StringUtil.ToText(InnerConnection.GetTimeoutSeconds());
        }
        InnerConnection.SetConnectionProperty("Timeout", queryOptions.GetValue());
      } else if (queryOptions.MatchesName("FlatProcedureResults")) {
        if (queryOptions.IsBare()) {
          // The tracing flag is reported as the literal text "True" or "False" and set from the
          // option's boolean value.
          return InnerConnection.IsTracing() ? "True" : "False";
        }
        InnerConnection.SetTracing(queryOptions.ParseBool());
      } else {
        // Names are normalized first, so any two names NormalizeKey maps to the same key share one
        // stored value.
        var importantProperty = StringUtil.NormalizeKey(queryOptions.GetName());
        if (connectionCache.Attributes.ContainsKey(importantProperty)) {
          if (queryOptions.IsBare()) {
            return (string)connectionCache.Attributes[importantProperty];
          }
          connectionCache.Attributes[importantProperty] = queryOptions.GetValue();
        } else {
          if (queryOptions.IsBare()) {
            // Reading a name that was never set yields an empty string, not null.
            return String.Empty;
          }
          connectionCache.Attributes.Add(importantProperty, queryOptions.GetValue());
        }
      }
      // Every setter path falls through to this empty result.
      return String.Empty;
    }

    internal BaseDataStatement CreateStatement(int type, string cmdText) {
      // Statements come from the per-instance cache bound to the current InnerConnection.
      BaseDataStatement statement = GetStatementCache().CreateStatement(InnerConnection, type, cmdText);
      return statement;
    }

    internal StatementCache GetStatementCache() {
      // Created on first use from whatever InnerConnection is then; a later pooled Open does not
      // rebuild it.
      if (connectionCache.Signature == null) {
        connectionCache.Signature = InnerConnection.CreateDataContext();
      }
      var localStatementCache = connectionCache.Signature;
      return localStatementCache;
    }

    internal ApiServerConnectionBase GetInnerConnection() {
      ApiServerConnectionBase client = InnerConnection;
      return client;
    }

    private IResultSet GetColumns(string[] restrictionValues) {
      // Each metadata method logs its name and restriction list at METADATA_CALL_INFO before
      // querying.
      InnerConnection.LogMessage("ADOConnectionImpl.GetColumns(" + StringifyRestrictions(restrictionValues) + ")", METADATA_CALL_INFO);

      string catalog = null;
      string schema = null;
      string table = null;
      string column = null;

      // One or two values use only the first, as the table name; e.g. ["Orders"] filters on table
      // "Orders". Three or four values fill catalog, schema and table.
      if (restrictionValues.Length < 3) {
        table = restrictionValues[0];
      } else if (restrictionValues.Length == 3 || restrictionValues.Length == 4) {
        catalog = restrictionValues[0];
        schema = restrictionValues[1];
        table = restrictionValues[2];
      }

      // A fourth value narrows the result to one column name.
      if (restrictionValues.Length == 4) {
        column = restrictionValues[3];
      }

      // Each non-empty value becomes a LIKE filter, so wildcards such as "Ord%" are allowed.
      IResultSet resultSet = SelectProperties("sys_tablecolumns", new string[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "ColumnName" },
        new string[] { catalog, schema, table, column }, SchemaInfo2.ColumnsFullDefinition);

      return resultSet;
    }

    /// <summary>
    /// Retrieves the information about the tables available for this connection.
    /// </summary>
    private IResultSet GetTables(string[] restrictionValues) {
      InnerConnection.LogMessage("ADOConnectionImpl.GetTables(" + StringifyRestrictions(restrictionValues) + ")", METADATA_CALL_INFO);

      // Parsing the optional table type and choosing between tables and views are done by
      // RetrieveTables.
      return RetrieveTables(restrictionValues, SchemaInfo2.TablesColumns);
    }

    /// <summary>
    /// Returns the metadata for the views on the current connection.
    /// </summary>
    private IResultSet GetViews(string[] restrictionValues) {
      InnerConnection.LogMessage("ADOConnectionImpl.GetViews(" + StringifyRestrictions(restrictionValues) + ")", METADATA_CALL_INFO);

      string catalog = null;
      string schema = null;
      string table = null;

      // Fewer than three values use only the first, as the table name; three or more fill catalog,
      // schema and table, and a fourth (TableType) is accepted but never read.
      if (restrictionValues.Length < 3) {
        table = restrictionValues[0];
      } else if (restrictionValues.Length >= 3) {
        catalog = restrictionValues[0];
        schema = restrictionValues[1];
        table = restrictionValues[2];
      }

      object ret = SelectProperties("sys_views", new string[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME" }, new string[] { catalog, schema, table }, SchemaInfo2.ViewsColumns);
      return (IResultSet)ret;
    }

    private IResultSet GetProcedures(string[] restrictionValues) {
      InnerConnection.LogMessage("ADOConnectionImpl.GetProcedures(" + StringifyRestrictions(restrictionValues) + ")", METADATA_CALL_INFO);

      string databaseName = null;
      string ownerName = null;
      string procedureName = null;

      // Exactly three values fill all three filters; one or two use only the first, as the
      // procedure name.
      if (restrictionValues.Length < 3) {
        procedureName = restrictionValues[0];
      } else if (restrictionValues.Length == 3) {
        databaseName = restrictionValues[0];
        ownerName = restrictionValues[1];
        procedureName = restrictionValues[2];
      }

      return SelectProperties("sys_procedures", new string[] { "CatalogName", "SchemaName", "ProcedureName" }, new string[] { databaseName, ownerName, procedureName }, SchemaInfo2.ProceduresColumns);
    }

    /// <summary>
    /// Gets the metadata describing a stored procedure's parameters.
    /// </summary>
    private IResultSet GetProcedureParameters(string[] restrictionValues) {
      InnerConnection.LogMessage("ADOConnectionImpl.GetProcedureParameters(" + StringifyRestrictions(restrictionValues) + ")", METADATA_CALL_INFO);

      string databaseName = null;
      string ownerName = null;
      string procedureName = null;

      // Only one or three values set any filter; with two values all three stay null, so every
      // parameter row is returned.
      if (restrictionValues.Length == 1) {
        procedureName = restrictionValues[0];
      } else if (restrictionValues.Length == 3) {
        databaseName = restrictionValues[0];
        ownerName = restrictionValues[1];
        procedureName = restrictionValues[2];
      }

      object procedureColumns = SelectProperties("sys_procedureparameters", new string[] { "CatalogName", "SchemaName", "ProcedureName" }, new string[] { databaseName, ownerName, procedureName }, SchemaInfo2.ProcedureParametersColumns);

      // Null or metadata-less results are returned unchanged; ReadSchemaTable turns null into an
      // empty table.
      if (procedureColumns == null) {
        return procedureColumns as IResultSet;
      }

      var meta = (procedureColumns as IResultSet).GetMetadata();
      if (meta == null) {
        return procedureColumns as IResultSet;
      }

      // Merge INOUT & outputs into one set
      IResultSet merged = new InMemoryResultSet((procedureColumns as IResultSet).GetMetadata());
      if (procedureColumns as IResultSet != null) {
        var columns = new ColumnInfoCollection((procedureColumns as IResultSet).GetMetadata());

        // The merge needs these three columns, found by name in the result's metadata.
        int columnNameIndexOf = columns.OrdinalByName("PARAMETER_NAME");
        int procedureNameIndexOf = columns.OrdinalByName("SPECIFIC_NAME");
        int parameterModeIndexOf = columns.OrdinalByName("PARAMETER_MODE");

        Hashtable hash = new Hashtable();

        while ((procedureColumns as IResultSet).Next()) {

          string paramName = ((string)(procedureColumns as IResultSet).GetValue(columnNameIndexOf, ColumnInfo.DATA_TYPE_VARCHAR)).Trim();
          string procName = ((string)(procedureColumns as IResultSet).GetValue(procedureNameIndexOf, ColumnInfo.DATA_TYPE_VARCHAR)).Trim();
          // Rows are grouped by trimmed procedure and parameter name, e.g. "GetOrder,@id".
          string hashName = procName + "," + paramName;

          // The first row for a key is kept in full; a later row for the same key can only change
          // that row's mode.
          if (hash.ContainsKey(hashName)) {
            // in the case of in/out pair it will appear as in and out in the procedure columns, so handle those
            string paramMode = (string)(procedureColumns as IResultSet).GetValue(parameterModeIndexOf, ColumnInfo.DATA_TYPE_VARCHAR);
            ObjectStack2 arrayList = (ObjectStack2)hash[hashName];
            string existingParamMode = (string)arrayList.ReadAt(parameterModeIndexOf);
            // An IN row and an OUT row for the same key collapse into one INOUT row, e.g. stored
            // "OUT" then "IN" becomes "INOUT"; any other repeat is dropped.
            if ((StringUtil.AreEqual(paramMode, "IN") && StringUtil.AreEqual(existingParamMode, "OUT")) || (StringUtil.AreEqual(paramMode, "OUT") && StringUtil.AreEqual(existingParamMode, "IN"))) {
              arrayList.PlaceAt(parameterModeIndexOf, "INOUT");
            }
          } else {
            ObjectStack2 arrayList = new ObjectStack2();
            // Every column is copied out of the current row before Next moves the result set on.
            for (int i = 0; i < meta.Length; i++) {
              arrayList.Add((procedureColumns as IResultSet).GetValue(i));
            }
            // The same ObjectStack2 sits in hash and in merged, so the PlaceAt above changes the
            // row already added to the result.
            hash.Add(hashName, arrayList);
            ((InMemoryResultSet)merged).AddRow(arrayList);
          }

        }
      }

      return merged;
    }

    /// <summary>
    /// Performs the actual retrieval of a schema given a generic set of properties.
    /// </summary>
    private IResultSet SelectProperties(string tableName, string[] properties, string[] restrictionValues, ColumnMapping[] indexesToRestrict) {
      // Two statements are built: a data query "SELECT * FROM table" with LIKE filters, and a
      // metadata query selecting "Alias as Name" for each mapping; NumberParser returns the data
      // rows described by the metadata query's columns.
      var parameters = new QueryParameterCollection();
      var sb = new System.Text.StringBuilder();

      sb.Append("SELECT * FROM " + tableName + " ");
      // Example: a mapping with Alias "ColumnName" and Name "COLUMN_NAME" adds "ColumnName as
      // COLUMN_NAME" to this select list.
      string metadataQuery = "SELECT " + GetPropertyCovers(indexesToRestrict) + " FROM " + tableName + " ";

      if (properties != null && restrictionValues != null) {
        // Names and values must pair up one to one, or error 500 is raised; when either array is
        // null no WHERE clause is added and every row is returned.
        if (restrictionValues.Length != properties.Length) {
          throw ApiExceptionFactory.CreateDbException(500, ApiExceptionFactory.FormatMessage("Invalid parameters.", new object[0]), new object[0]);
        }
        bool bAnd = true;
        var indexTable = GetIndexTable(indexesToRestrict, properties);
        for (int i = 0; i < properties.Length; i++) {
          // Null or empty values add no filter, and parameter names keep their position, so
          // skipped ones leave gaps: values {null, "dbo", "Ord%"} give " WHERE TABLE_SCHEMA LIKE
          // @p1 AND TABLE_NAME LIKE @p2".
          if (string.IsNullOrEmpty(restrictionValues[i])) {
            continue;
          }
          var str = properties[i];
          var indexIndex = indexTable[i];
          // When a mapping's Name equals the property, the filter uses that mapping's Alias, the
          // same column the metadata query selects; otherwise the property name is used as given.
          if (indexIndex != -1) {
            str = indexesToRestrict[indexIndex].Alias;
          }
          // The first filter opens the WHERE clause and each later one is joined with AND.
          if (bAnd) {
            sb.Append(" WHERE " + str + " LIKE @p" + i);
            bAnd = false;
          } else {
            sb.Append(" AND " + str + " LIKE @p" + i);
          }
          parameters.Add(new QueryParameter("p" + i, restrictionValues[i]));
        }
      }

      BaseDataStatement ret = new UserTableSelectStatement(false);

      ret.Initialize(InnerConnection, SqlParser.Parse(sb.ToString()), 1);

      ret.NormalizeDateParameters(parameters);

      var result = ret.ExecuteQuery2(ret.GetCommandParameters());
      SqlParser parser = SqlParser.Parse(metadataQuery);

      // The visitor resolves the metadata query's columns against the mappings, which provides the
      // column information for the wrapped result.
      parser.GetStatement().Accept(new SqlQueryMetadataVisitor(InnerConnection, indexesToRestrict));

      return new NumberParser((IResultSet)result, parser.GetStatement(), InnerConnection) as IResultSet;
    }

    private string GetValue(string sql) {
      // Runs a single-value query through the statement cache and returns the first column of the
      // first row as text, or "" when there is no row or the value is null.
      BaseDataStatement statement = CreateStatement(1, sql);
      IResultSet result = statement.ExecuteQuery2(statement.GetCommandParameters());
      if (result.Next()) {
        object value = result.GetValue(0);
        return value == null ? "" : value.ToString();
      }
      return "";
    }

    private void EndRestrictions(string collectionName, string[] restrictionValues) {
      // Makes sure the static definitions exist before they are scanned.
      GetCollections();
      bool found = false;
      int restrictionCount = -1;
      // Every group is compared; if a name appeared twice, the last match's column count would
      // apply.
      foreach (ColumnGroup collection in safeCollections) {
        if (StringUtil.AreEqual(collection.Name, collectionName)) {
          found = true;
          restrictionCount = collection.Columns.Length;
        }
      }
      if (!found) {
        throw ApiExceptionFactory.CreateDbException(500, string.Format("The requested collection ({0}) is not defined.", collectionName), new object[0]);
      }
      // Example: Tables defines four restriction columns, so five values throw error 500; a null
      // list always passes.
      if (restrictionValues != null && restrictionValues.Length > restrictionCount) {
        throw ApiExceptionFactory.CreateDbException(500, string.Format("More restrictions were provided than the requested schema ('{0}') supports.", collectionName), new object[0]);
      }
    }

    private IResultSet RetrieveTables(string[] restrictionValues, ColumnMapping[] columns) {
      string catalog = null;
      string schema = null;
      string table = null;

      if (restrictionValues != null && restrictionValues.Length > 0) {
        string[] vals = new string[4];
        // vals has room for four entries, the most EndRestrictions lets Tables pass, so the copy
        // fits.
        restrictionValues.CopyTo(vals, 0);
        if (restrictionValues.Length < 3) {
          table = vals[0];
        } else {
          catalog = restrictionValues[0];
          schema = restrictionValues[1];
          table = restrictionValues[2];
        }
      }

      int tableType = 0;
      // A fourth value picks the type, ignoring case: null means tables and views, "TABLE" or
      // "BASE TABLE" means tables, "VIEW" means views; with three or fewer values both kinds are
      // returned.
      if (restrictionValues.Length > 3) {
        if (restrictionValues[3] == null) {
          tableType = 0;
        } else if (string.Compare("TABLE", restrictionValues[3], true) == 0 || string.Compare("BASE TABLE", restrictionValues[3], true) == 0) {
          tableType = 1;
        } else if (string.Compare("VIEW", restrictionValues[3], true) == 0) {
          tableType = 2;
        } else {
          // Any other type name returns every row of sys_tables, with no catalog, schema or table
          // filter applied.
          return SelectProperties("sys_tables", null, null, columns);
        }
      }

      string[] properties = new string[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME" };
      string[] values = new string[] { catalog, schema, table };

      switch (tableType) {
        case 1:
          return SelectProperties("sys_tables", properties, values, columns);
        case 2:
          return SelectProperties("sys_views", properties, values, columns);
        default:
          // The combined table-and-view query is returned inside a MultipleResultSet2 holding that
          // one set.
          var resultSet = new MultipleResultSet2();
          resultSet.AddResultSet(SelectProperties("sys_tablesviews", properties, values, columns));
          return resultSet;
      }
    }

    private IResultSet GetViewColumns(string[] restrictionValues) {
      InnerConnection.LogMessage("ADOConnectionImpl.GetViewColumns(" + StringifyRestrictions(restrictionValues) + ")", METADATA_CALL_INFO);

      string catalog = null;
      string schema = null;
      string table = null;
      string column = null;

      // Fewer than four values use only the first, as the view name, e.g. ["OrderView"]; exactly
      // four fill catalog, schema, view and column.
      if (restrictionValues.Length < 4) {
        table = restrictionValues[0];
      } else if (restrictionValues.Length == 4) {
        catalog = restrictionValues[0];
        schema = restrictionValues[1];
        table = restrictionValues[2];
        column = restrictionValues[3];
      }

      return SelectProperties("sys_viewcolumns", new string[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "ColumnName" },
        new string[] { catalog, schema, table, column }, SchemaInfo2.AllColumnsDefinition);
    }

    private IResultSet GetDataSourceInformation() {
      InnerConnection.LogMessage("ADOConnectionImpl.GetDataSourceInformation()", METADATA_CALL_INFO);

      // This row is cached in an instance field on first use and reused by this connection. The
      // quote characters, outer join flags and group-by flags come from the first call, and the
      // field is never reset. The order of the added values
      // must match SchemaInfo2.ColumnNameDefinitions.
      if (dataSourceInformation == null) {
        var row = new ObjectStack2();

        row.Add("false");
        row.Add("true");
        // The two quote characters and the two flag values below each run a query against
        // sys_sqlinfo, so building this row executes four queries.
        row.Add(GetIdentifierOpenQuote());
        row.Add(GetIdentifierCloseQuote());
        row.Add("@");
        row.Add("true");
        row.Add("false");
        row.Add("false");
        row.Add("false");
        row.Add("false");
        row.Add("false");
        row.Add("false");
        row.Add("false");
        row.Add(SerializeOJCapabilities());

        // Identifier pattern: a letter, underscore, @ or # first, then letters, digits, fullwidth
        // low line, _, @, # or $, and the lookahead requires whitespace or the end of the text
        // after the name.
        row.Add("^[\\p{Lo}\\p{Lu}\\p{Ll}\\p{Lm}_@#][\\p{Lo}\\p{Lu}\\p{Ll}\\p{Lm}\\p{Nd}\\uff3f_@#\\$]*(?=\\s+|$)");

        object parameterNamePattern = null;
        string parameter = "{0}";
        if (InnerConnection != null) {
          parameterNamePattern = InnerConnection.GetConnectionProperty("DSIParameterNamePattern");
        }

        // The "DSIParameterNamePattern" property replaces "{0}" only when it is a non-empty
        // string; a missing or non-string value keeps the default.
        row.Add(String.IsNullOrEmpty(parameterNamePattern as string) ? parameter : parameterNamePattern as string);
        row.Add("180");
        row.Add(ProductName());
        row.Add(ProductVersion());
        row.Add("1");
        row.Add(SerializeGroupBy());
        // Dialect read from configuration, "Sqlite" when it is not set.
        row.Add(ConfigReader.i.GetConfigAsString(DbOptions.Dialect, "Sqlite"));
        ObjectStack2 value = new ObjectStack2();
        // Wrapped in an outer list because ResultSetFromArray takes a list of rows.
        value.Add(row);
        dataSourceInformation = value;
      }

      return ResultSetFromArray(SchemaInfo2.ColumnNameDefinitions, dataSourceInformation) as IResultSet;
    }

    private IResultSet GetMetadataCollection() {
      InnerConnection.LogMessage("ADOConnectionImpl.GetMetadataCollection()", METADATA_CALL_INFO);

      // One row per collection definition, produced by GetMetadataCollectionRows.
      return ResultSetFromArray(SchemaInfo2.DataSourceInfoColumns, GetMetadataCollectionRows()) as IResultSet;
    }

    private IResultSet GetRestrictions() {
      InnerConnection.LogMessage("ADOConnectionImpl.GetRestrictions()", METADATA_CALL_INFO);

      // One row per restriction column of every collection, produced by GetRestrictionRows.
      return ResultSetFromArray(SchemaInfo2.CollectionColumns, GetRestrictionRows()) as IResultSet;
    }

    /// <summary>
    /// Gets the metadata describing indexes on tables in the data source.
    /// </summary>
    private IResultSet GetIndexes(string[] restrictionValues) {
      InnerConnection.LogMessage("ADOConnectionImpl.GetIndexes(" + StringifyRestrictions(restrictionValues) + ")", METADATA_CALL_INFO);

      string catalog = null;
      string schema = null;
      string table = null;

      // Fewer than three values use only the first, as the table name; three or more fill catalog,
      // schema and table, and a fourth (Name) is not read.
      if (restrictionValues != null && restrictionValues.Length > 0) {
        string[] vals = new string[restrictionValues.Length];
        Array.Copy(restrictionValues, vals, restrictionValues.Length);

        if (restrictionValues.Length < 3) {
          table = vals[0];
        } else {
          catalog = restrictionValues[0];
          schema = restrictionValues[1];
          table = restrictionValues[2];
        }
      }

      return SelectProperties("sys_indexes", new string[] { "INDEX_CATALOG", "INDEX_SCHEMA", "TABLE_NAME" },
                 new string[] { catalog, schema, table }, SchemaInfo2.IndexesColumns);
    }

    private IResultSet GetIndexColumns(string[] restrictionValues) {
      InnerConnection.LogMessage("ADOConnectionImpl.GetIndexColumns(" + StringifyRestrictions(restrictionValues) + ")", METADATA_CALL_INFO);

      string catalog = null;
      string schema = null;
      string table = null;

      if (restrictionValues != null && restrictionValues.Length > 0) {
        string[] vals = new string[restrictionValues.Length];
        Array.Copy(restrictionValues, vals, restrictionValues.Length);

        if (restrictionValues.Length < 3) {
          table = vals[0];
        } else {
          catalog = restrictionValues[0];
          schema = restrictionValues[1];
          table = restrictionValues[2];
        }
      }

      // Reads the same sys_indexes table as GetIndexes; only the column mapping differs, and the
      // TableUniqueKey and Name restrictions are not read.
      object ret = SelectProperties("sys_indexes", new string[] { "INDEX_CATALOG", "INDEX_SCHEMA", "TABLE_NAME" },
                 new string[] { catalog, schema, table }, SchemaInfo2.IndexColumnsColumns);

      return (IResultSet)ret;
    }

    /// <summary>
    /// Gets the metadata describing foreign keys on tables in the data source.
    /// </summary>
    private IResultSet GetForeignKeys(string[] restrictionValues) {
      InnerConnection.LogMessage("ADOConnectionImpl.GetForeignKeys(" + StringifyRestrictions(restrictionValues) + ")", METADATA_CALL_INFO);

      string catalog = null;
      string schema = null;
      string table = null;

      // One or two values use only the first, as the table name; exactly three fill catalog,
      // schema and table.
      if (restrictionValues.Length < 3) {
        table = restrictionValues[0];
      } else if (restrictionValues.Length == 3) {
        catalog = restrictionValues[0];
        schema = restrictionValues[1];
        table = restrictionValues[2];
      }

      // The IsForeignKey value is always "TRUE", so that filter applies even when no restrictions
      // are given.
      return SelectProperties("sys_keycolumns", new string[] { "IsForeignKey", "TABLE_CAT", "TABLE_SCHEM", "TABLE_NAME" }, new string[] { "TRUE", catalog, schema, table }, SchemaInfo2.ForeignKeysColumns);
    }

    /// <summary>
    /// Returns the metadata for all data types.
    /// </summary>
    private IResultSet GetDataTypes() {
      InnerConnection.LogMessage("ADOConnectionImpl.GetDataTypes()", METADATA_CALL_INFO);

      // Built once from SchemaInfo2.GetDataTypes, one row per type, then shared through the static
      // field.
      if (sqlTypes == null) {
        var zsqlTypes = new ObjectStack2();

        Type[] arrayTypes = SchemaInfo2.GetDataTypes();

        for (int i = 0; i < arrayTypes.Length; i++) {
          zsqlTypes.Add(CreateDataTypeRow(arrayTypes[i]));
        }
        sqlTypes = zsqlTypes;
      }

      return ResultSetFromArray(SchemaInfo2.DataTypeInfoColumns, sqlTypes) as IResultSet;
    }

    /// <summary>
    /// Returns the metadata for all reserved words.
    /// </summary>
    private IResultSet GetReservedWords() {
      InnerConnection.LogMessage("ADOConnectionImpl.GetReservedWords()", METADATA_CALL_INFO);

      // Always empty, so this collection returns its columns with no rows.
      ObjectStack2 words = new ObjectStack2();
      return ResultSetFromArray(SchemaInfo2.ReservedWordsColumns, words) as IResultSet;
    }

    private IResultSet GetConnectionProperties() {
      InnerConnection.LogMessage("ADOConnectionImpl.GetConnectionProperties()", METADATA_CALL_INFO);

      // No restrictions are passed, so every connection property row is returned.
      return SelectProperties("sys_connection_props", null, null, SchemaInfo2.MetaDataCollectionColumns);
    }

    private int SerializeGroupBy() {
      // Supported is always set; each word found below adds a flag, e.g. "NO_RELATION" gives
      // Supported plus NoRelation.
      SqlFunctions.GroupByFlags ret = SqlFunctions.GroupByFlags.Supported;

      // Retrieve the group by functionality type.
      string groupByCapability = GetValue("SELECT VALUE FROM sys_sqlinfo WHERE NAME = 'GROUP_BY'");
      if (groupByCapability.Contains("NO_RELATION")) {
        ret |= SqlFunctions.GroupByFlags.NoRelation;
      }
      if (groupByCapability.Contains("EQUALS_SELECT")) {
        ret |= SqlFunctions.GroupByFlags.EqualsSelect;
      }

      return (int)ret;
    }

    private int SerializeOJCapabilities() {
      // Starts from None; each word found anywhere in the OJ_CAPABILITIES text adds a flag, e.g.
      // "LEFT,FULL" gives Left plus Full, and substring matching also counts "LEFT OUTER".
      SqlFunctions.OuterJoinFlags ret = SqlFunctions.OuterJoinFlags.None;

      string ojCapability = GetValue("SELECT VALUE FROM sys_sqlinfo WHERE NAME = 'OJ_CAPABILITIES'");
      if (ojCapability.Contains("LEFT")) {
        ret |= SqlFunctions.OuterJoinFlags.Left;
      }
      if (ojCapability.Contains("RIGHT")) {
        ret |= SqlFunctions.OuterJoinFlags.Right;
      }
      if (ojCapability.Contains("FULL")) {
        ret |= SqlFunctions.OuterJoinFlags.Full;
      }
      if (ojCapability.Contains("INNER")) {
        ret |= SqlFunctions.OuterJoinFlags.Inner;
      }

      return (int)ret;
    }

    private String GetIdentifierOpenQuote() {
      // Returns "" when sys_sqlinfo has no row for this name.
      String quote = GetValue("SELECT VALUE FROM sys_sqlinfo WHERE NAME = 'IDENTIFIER_QUOTE_OPEN_CHAR'");
      return quote;
    }

    private String GetIdentifierCloseQuote() {
      String quote = GetValue("SELECT VALUE FROM sys_sqlinfo WHERE NAME = 'IDENTIFIER_QUOTE_CLOSE_CHAR'");
      return quote;
    }

    /// <summary>
    /// Returns a result set of the given array.
    /// </summary>
    private NumberParser ResultSetFromArray(ColumnMapping[] props, ObjectStack2 arr) {
      try {
        // Construct the metadata
        ColumnInfo[] cInfo = new ColumnInfo[props.Length];

        // construct query string
        var selectClause = new StringBuilder();
        selectClause.Append("SELECT ");
        for (int i = 0; i < props.Length; i++) {
          if (i > 0) {
            selectClause.Append(", ");
          }
          selectClause.Append(props[i].Name);
          cInfo[i] = new ColumnInfo(-1, "", "", "", "", "", props[i].Name, props[i].Name,
            props[i].Scale, 2000, 0, 0, SchemaInfo2.GetSqlTypeName(props[i].Scale, ""), false, false,
            false, true, true, false, false, null, null, (ObjectHashtable)null);
        }
        selectClause.Append(" FROM TABLE_EMPTY");

        // construct query
        SqlParser parser = SqlParser.Parse(selectClause.ToString());
        // The parsed query is never executed here; it only feeds the metadata visitor, and the
        // rows come from arr.
        parser.GetSelect().Accept(new SqlQueryMetadataVisitor(InnerConnection, props));

        // construct resultset
        InMemoryResultSet resultSet = new InMemoryResultSet(cInfo);
        // Rows are added in order and matched to columns by position, so each row needs one value
        // per mapping.
        foreach (ObjectStack2 theList in arr) {
          resultSet.AddRow(theList);
        }

        var copy = new NumberParser(resultSet, parser.GetStatement(), InnerConnection);

        return copy;
      } catch (Exception e) {
        // Any failure while building the result is rewrapped into the provider's exception type.
        throw ApiExceptionFactory.WrapException(e);
      }
    }

    private ObjectStack2 ToRow(string[] values) {
      // Copies the strings into a row in the same order, keeping null entries as null.
      ObjectStack2 row = new ObjectStack2();
      for (int i = 0; i < values.Length; i++) {
        row.Add(values[i]);
      }
      return row;
    }

    private string GetPropertyCovers(ColumnMapping[] columns) {
      var sb = new StringBuilder();
      // Entries are joined with commas and no spaces; an empty array yields an empty list.
      foreach (ColumnMapping column in columns) {
        if (sb.Length != 0) {
          sb.Append(",");
        }
        sb.Append(column.Alias + " as " + column.Name);
      }
      return sb.ToString();
    }

    private int[] GetIndexTable(ColumnMapping[] indexesToRestrict, string[] properties) {
      // For each property, the index of the mapping whose Name equals it, or -1; the inner loop
      // does not stop, so if several match, the last one wins.
      int[] map = new int[properties.Length];
      for (int propIndex = 0; propIndex < properties.Length; propIndex++) {
        map[propIndex] = -1;
        for (int indexIndex = 0; indexIndex < indexesToRestrict.Length; indexIndex++) {
          if (StringUtil.AreEqual(properties[propIndex], indexesToRestrict[indexIndex].Name)) {
            map[propIndex] = indexIndex;
          }
        }
      }
      return map;
    }

    /// <summary>
    /// Returns the string representation of the given string array, in the form of
    /// <code>
    ///   'restriction1','restriction2',null,'restriction4'
    /// </code>
    /// </summary>
    private String StringifyRestrictions(string[] restrictionValues) {
      var sb = new StringBuilder();
      // Each value is quoted and null is written as null without quotes, e.g. {"a", null} gives
      // "'a',null".
      foreach (string restriction in restrictionValues) {
        if (sb.Length > 0) {
          sb.Append(",");
        }

        sb.Append((restriction == null) ? "null" : "'" + restriction + "'");
      }

      return sb.ToString();
    }

    private ObjectStack2 CreateDataTypeRow(Type t) {
      // Builds the 22 positional values of one data-type row; their order must match
      // SchemaInfo2.DataTypeInfoColumns because ResultSetFromArray pairs values with columns by
      // position.
      var ret = new ObjectStack2();

      // The CLR type name, then the type code from ParameterBinder.M as an int.
      ret.Add(t.Name);
      ret.Add((int)ParameterBinder.M(t));
      ret.Add(null);
      ret.Add(null);
      ret.Add(null);
      ret.Add(t.ToString());
      ret.Add(null);
      ret.Add("TRUE");
      ret.Add(null);
      ret.Add(null);
      // "" + bool gives "True" or "False": here "False" only for string.
      ret.Add("" + (t != typeof(string)));
      ret.Add(null);
      // "True" for primitive types and for string.
      ret.Add("" + (t.IsPrimitive || t == typeof(string)));
      ret.Add(null);
      ret.Add("TRUE");
      // "False" only for object.
      ret.Add("" + (t != typeof(object)));
      ret.Add(null);
      // "True" only for the unsigned integer types byte, ushort, uint and ulong.
      ret.Add("" + (t == typeof(byte) || t == typeof(ushort) || t == typeof(uint) || t == typeof(ulong)));
      // String gets "'" as its literal prefix and, on the next line, its suffix; every other type
      // gets null.
      ret.Add(t == typeof(string) ? "'" : null);
      ret.Add(t == typeof(string) ? "'" : null);
      ret.Add(null);
      ret.Add(null);

      return ret;
    }

    private ObjectStack2 GetCollections() {
      // Built once and stored statically; the order here is the order of the MetaDataCollections
      // and Restrictions rows.
      if (safeCollections == null) {
        var collections = new ObjectStack2();

        collections.Add(new ColumnGroup(SchemaNames.DataSourceInformation, new ColumnDefinition[0]));
        // Tables accepts four restrictions; the fourth is the table type that RetrieveTables
        // parses.
        collections.Add(new ColumnGroup(SchemaNames.Tables,
          new ColumnDefinition[] { new ColumnDefinition("Catalog", 0), new ColumnDefinition("Schema", 1),
          new ColumnDefinition("Table", 2), new ColumnDefinition("TableType", 3) }, 3));
        collections.Add(new ColumnGroup(SchemaNames.DataTypes, new ColumnDefinition[0]));
        collections.Add(new ColumnGroup(SchemaNames.ReservedWords, new ColumnDefinition[0]));
        collections.Add(new ColumnGroup(SchemaNames.ConnectionProperties, new ColumnDefinition[0]));
        collections.Add(new ColumnGroup(SchemaNames.Columns,
          new ColumnDefinition[] { new ColumnDefinition("Catalog", 0), new ColumnDefinition("Schema", 1),
          new ColumnDefinition("Table", 2), new ColumnDefinition("Column", 3) }));
        collections.Add(new ColumnGroup(SchemaNames.Views,
          new ColumnDefinition[] { new ColumnDefinition("Catalog", 0), new ColumnDefinition("Schema", 1),
          new ColumnDefinition("Table", 2), new ColumnDefinition("TableType", 3) }));
        collections.Add(new ColumnGroup(SchemaNames.ViewColumns,
          new ColumnDefinition[] { new ColumnDefinition("Catalog", 0), new ColumnDefinition("Schema", 1),
          new ColumnDefinition("Table", 2), new ColumnDefinition("Column", 3) }));
        collections.Add(new ColumnGroup(SchemaNames.Procedures,
          new ColumnDefinition[] { new ColumnDefinition("Catalog", 0), new ColumnDefinition("Schema", 1),
          new ColumnDefinition("Name", 2) }));
        collections.Add(new ColumnGroup(SchemaNames.ProcedureParameters,
          new ColumnDefinition[] { new ColumnDefinition("Catalog", 0), new ColumnDefinition("Schema", 1),
          new ColumnDefinition("Name", 2) }));
        collections.Add(new ColumnGroup(SchemaNames.Indexes,
          new ColumnDefinition[] { new ColumnDefinition("Catalog", 0), new ColumnDefinition("Schema", 1),
          new ColumnDefinition("Table", 2), new ColumnDefinition("Name", 3) }));
        collections.Add(new ColumnGroup(SchemaNames.IndexColumns,
          new ColumnDefinition[] { new ColumnDefinition("Catalog", 0), new ColumnDefinition("Schema", 1),
          new ColumnDefinition("Table", 2), new ColumnDefinition("TableUniqueKey", 3), new ColumnDefinition("Name", 4) }));
        collections.Add(new ColumnGroup(SchemaNames.ForeignKeys,
          new ColumnDefinition[] { new ColumnDefinition("Catalog", 0), new ColumnDefinition("Schema", 1),
          new ColumnDefinition("Table", 2) }));
        collections.Add(new ColumnGroup(SchemaNames.MetaDataCollections, new ColumnDefinition[0]));
        collections.Add(new ColumnGroup(SchemaNames.Restrictions, new ColumnDefinition[0]));

        safeCollections = collections;
      }
      return safeCollections;
    }

    private ObjectStack2 GetMetadataCollectionRows() {
      GetCollections();

      ObjectStack2 ret = new ObjectStack2();

      foreach (ColumnGroup collection in safeCollections) {
        // The collection's Count is written twice, in the second and third columns.
        ret.Add(ToRow(new string[] { collection.Name, collection.Count + "", collection.Count + "" }));
      }

      return ret;
    }

    private ObjectStack2 GetRestrictionRows() {
      GetCollections();

      ObjectStack2 ret = new ObjectStack2();

      foreach (ColumnGroup collection in safeCollections) {
        ColumnDefinition[] columns = collection.Columns;
        for (int i = 0; i < columns.Length; i++) {
          ColumnDefinition column = columns[i];
          // One row per restriction column: the collection name, then the definition's Name, Alias
          // and Size.
          ret.Add(ToRow(new string[] { collection.Name, column.Name, column.Alias, column.Size + "" }));
        }
      }
      return ret;
    }

    private static bool RequiresConnection(String collectionName) {
      // Compared ignoring case with invariant culture; every other name, unknown ones included,
      // requires a connection, and unknown ones are then rejected by EndRestrictions.
      foreach (string symement in servicedRestrictions) {
        if (String.Equals(symement, collectionName, StringComparison.InvariantCultureIgnoreCase)) {
          return false;
        }
      }
      return true;
    }

    void ILogSource.Log(string message, int severityLevel) {
      if (LogHandler != null) {
        // Messages are dropped when no handler is attached.
        LogHandler(this, new ADOLogEventArgs(severityLevel, message));
      }
    }

    void ConnectionSettings2.TransformColumns(TransformEventArgs args) {
      // Nothing happens when the handler is null; otherwise it runs synchronously with this
      // connection as sender.
      if (TransformStartedHandler != null) { TransformStartedHandler.DynamicInvoke(this, args); }
    }

    void ConnectionSettings2.TransformRow(TransformEventArgs args) {
      // Same pattern as TransformColumns, with the completed handler.
      if (TransformCompletedHandler != null) { TransformCompletedHandler.DynamicInvoke(this, args); }
    }

    public delegate void LogEventHandler(object sender, ADOLogEventArgs e);
  }
}
