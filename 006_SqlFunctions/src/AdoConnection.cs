/*
 * Implements an ADO.NET connection on top of a CacheDataConnection held in ActiveConnection,
 * opening and closing it either directly or through ConnectionPool, and answers GetSchema-style
 * metadata requests. GetSchemaCollection checks the collection name and restriction count against
 * a lazily built static list of collection definitions. It then dispatches to one handler per
 * collection. Catalog handlers turn restrictions into LIKE filters on a sys_ table through
 * QueryCatalog, while fixed collections are built in memory through BuildResultSet. Every handler
 * reads ActiveConnection. Data types and the collection definitions are cached statically and
 * shared by all instances, while data source information is cached per instance. Info messages and
 * transform events are forwarded to delegate fields set from outside.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using EvdeFen.Sql;
using static SqlFunctions.Utilities;

namespace SqlFunctions
{
    /// <summary>
    /// Subclasses must supply the product name and version that fill the data source information
    /// row; everything else works through ActiveConnection.
    /// </summary>
    public abstract class AdoConnection : DbConnection, IDelayPolicy, ITransformListener
    {
        /// <summary>
        /// Signature used by the InfoMessageHandler field, which IDelayPolicy.SetTimeout invokes
        /// with this connection as sender.
        /// </summary>
        public delegate void InfoMessageHandler2(object sender, ErrorEventArgs args);

        /// <summary>
        /// Passed as the second argument of every SetAttribute trace call made by the metadata
        /// handlers.
        /// </summary>
        public const int DefaultTraceLevel = 5;

        /// <summary>
        /// Per-instance cache holding a single data source information row, built on the first
        /// GetDataSourceInformation call and reused afterwards.
        /// </summary>
        ObjectList dataSourceInformation = null;
        /// <summary>
        /// Static, so the data type rows are built once and then shared by every AdoConnection
        /// instance.
        /// </summary>
        static ObjectList dataTypes = null;
        /// <summary>
        /// Static list of TableDefinition entries that ValidateRestrictions,
        /// GetMetadataCollectionRows and GetRestrictionRows all read; it is filled by
        /// GetMetadataCollections on first use.
        /// </summary>
        static ObjectList metadataCollections = null;
        /// <summary>
        /// Collections that RequiresConnection lets GetSchemaCollection serve while the connection
        /// is closed; the comparison is case-insensitive.
        /// </summary>
        static string[] offlineCollections = new string[] { MetaDataCollectionNames.DataSourceInformation, MetaDataCollectionNames.ConnectionProperties, MetaDataCollectionNames.Restrictions, MetaDataCollectionNames.MetaDataCollections, };

        /// <summary>
        /// Receives messages forwarded by IDelayPolicy.SetTimeout; when it is null, the message is
        /// dropped.
        /// </summary>
        internal InfoMessageHandler2 InfoMessageHandler;
        /// <summary>
        /// Called through DynamicInvoke with (this, TransformEventArgs), so any delegate stored
        /// here must accept exactly those two arguments.
        /// </summary>
        internal System.Delegate TransformStartHandler, TransformEndHandler;
        /// <summary>
        /// Created on the first GetCommandFactory call from the connection active at that moment,
        /// and kept for the rest of this instance's life.
        /// </summary>
        CommandFactory commandFactory = null;
        /// <summary>
        /// Starts as defaultConnection; a pooled Open replaces it with the connection acquired from
        /// the pool, and later calls work on that one.
        /// </summary>
        internal CacheDataConnection ActiveConnection = null;
        /// <summary>
        /// Holds the connection properties gathered before Open; its connection string is the key
        /// used to acquire a pooled connection.
        /// </summary>
        CacheDataConnection defaultConnection = new PooledConnection(ConnectionDefaults.l);
        /// <summary>
        /// Free-form settings from GetConnectionSetting, keyed by the lower-cased invariant name
        /// and holding raw values.
        /// </summary>
        Hashtable settings = new Hashtable();
        internal abstract string GetDataSourceProductName();
        internal abstract string GetDataSourceProductVersion();

        public AdoConnection()
        {
            ActiveConnection = defaultConnection;
        }

        /// <summary>
        /// Builds a name-to-string map from the last binding in the active connection's result
        /// state. When there is no state or no result, the map is empty. A name with a known
        /// prefix, such as "ns:id", also gets the short alias "id", unless "id" is itself one of
        /// the binding's names. A single value is stored under the name alone. Several values get
        /// 1-based suffixes instead, so two values give "ns:id#1", "ns:id#2", "id#1" and "id#2".
        /// </summary>
        internal Hashtable BuildParameterMap()
        {
            Hashtable map = new Hashtable();
            // GetContext may return null; the null-conditional call then leaves results null, and
            // the map comes back empty.
            ResultState state = ActiveConnection.GetContext();
            ExpressionList<Binding> results = state?.GetResults();
            if (results != null && results.Count != 0)
            {
                Binding last = results[results.Count - 1];
                // The prefixes that may be stripped to form a short alias are read from the node
                // of the last binding.
                ObjectList knownPrefixes = ((Asn1Codec.AttributeItem)(object)last).GetNode().C();
                // A copy of the full names is used to check whether a short alias would duplicate
                // a name the binding already has.
                List<string> names = new List<string>(last.GetNames());
                string[] allNames = last.GetNames();
                foreach (var name in allNames)
                {
                    // Only the first colon splits the name, so "a:b:c" gives prefix "a" and short
                    // name "b:c".
                    int separator = name.IndexOf(":");
                    string shortName = null, prefix = null;
                    if (separator > -1)
                    {
                        prefix = name.Substring(0, separator);
                        shortName = name.Substring(separator + 1);
                        // When the prefix is not among the known prefixes, no short alias is made
                        // and only the full name is stored.
                        if (!knownPrefixes.Contains(prefix))
                        {
                            shortName = null;
                        }
                    }
                    // GetValueCount is called again on each pass; a count of zero adds nothing for
                    // that name.
                    for (int index = 0; index < last.GetValueCount(name); index++)
                    {
                        // The suffix is left off only when the name has exactly one value.
                        if (last.GetValueCount(name) == 1)
                        {
                            if (shortName != null && !names.Contains(shortName))
                            {
                                map.Add(shortName, last.GetStringAt(name, index));
                            }
                            map.Add(name, last.GetStringAt(name, index));
                        }
                        else
                        {
                            if (shortName != null && !names.Contains(shortName))
                            {
                                // The suffix is index + 1, so the first value gets "#1", not "#0".
                                map.Add(shortName + "#" + (index + 1), last.GetStringAt(name, index));
                            }
                            map.Add(name + "#" + (index + 1), last.GetStringAt(name, index));
                        }
                    }
                }
            }

            return map;
        }

        /// <summary>
        /// Serves one schema collection as a DataTable. Closed-connection checks and restriction
        /// validation run before any handler does. The collection name is matched
        /// case-insensitively, and any exception from a handler is rethrown through
        /// ErrorMessages3.WrapException.
        /// </summary>
        internal DataTable GetSchemaCollection(string collectionName, string[] restrictions)
        {
            // Except for the four offline collections, a closed connection is rejected with error
            // 201 before any query is sent.
            if (RequiresConnection(collectionName) && !ActiveConnection.IsOpen())
            {
                throw ErrorMessages3.CreateDbException(201, null);
            }
            // Validation runs on the caller's original array, so null or empty restrictions always
            // pass the count check.
            ValidateRestrictions(collectionName, restrictions);
            IResultSet result = null;
            if (restrictions == null || restrictions.Length == 0)
            {
                // The handlers read restrictions[0] without a length check, so an empty request
                // becomes a one-element array whose null entry means no filter.
                restrictions = new string[] { null };
            }
            try
            {
                if (EqualsIgnoreCase(collectionName, MetaDataCollectionNames.Columns))
                {
                    result = GetColumns(restrictions);
                }
                else if (EqualsIgnoreCase(collectionName, MetaDataCollectionNames.ConnectionProperties))
                {
                    result = GetConnectionProperties();
                }
                else if (EqualsIgnoreCase(collectionName, MetaDataCollectionNames.DataSourceInformation))
                {
                    result = GetDataSourceInformation();
                }
                else if (EqualsIgnoreCase(collectionName, MetaDataCollectionNames.DataTypes))
                {
                    result = GetDataTypes();
                }
                else if (EqualsIgnoreCase(collectionName, MetaDataCollectionNames.ForeignKeys))
                {
                    result = GetForeignKeys(restrictions);
                }
                else if (EqualsIgnoreCase(collectionName, MetaDataCollectionNames.IndexColumns))
                {
                    result = GetIndexColumns(restrictions);
                }
                else if (EqualsIgnoreCase(collectionName, MetaDataCollectionNames.Indexes))
                {
                    result = GetIndexes(restrictions);
                }
                else if (EqualsIgnoreCase(collectionName, MetaDataCollectionNames.MetaDataCollections))
                {
                    result = GetMetadataCollection();
                }
                else if (EqualsIgnoreCase(collectionName, MetaDataCollectionNames.ProcedureParameters))
                {
                    result = GetProcedureParameters(restrictions);
                }
                else if (EqualsIgnoreCase(collectionName, MetaDataCollectionNames.Procedures))
                {
                    result = GetProcedures(restrictions);
                }
                else if (EqualsIgnoreCase(collectionName, MetaDataCollectionNames.ReservedWords))
                {
                    result = GetReservedWords();
                }
                else if (EqualsIgnoreCase(collectionName, MetaDataCollectionNames.Tables))
                {
                    result = GetTables(restrictions);
                }
                else if (EqualsIgnoreCase(collectionName, MetaDataCollectionNames.ViewColumns))
                {
                    result = GetViewColumns(restrictions);
                }
                else if (EqualsIgnoreCase(collectionName, MetaDataCollectionNames.Views))
                {
                    result = GetViews(restrictions);
                }
                else if (EqualsIgnoreCase(collectionName, MetaDataCollectionNames.Restrictions))
                {
                    result = GetRestrictions();
                }
                // Each of the fifteen validated names has its own branch, so this empty table
                // appears only when a handler itself returned null.
                if (result == null)
                {
                    return new DataTable();
                }
                return SchemaHelper2.ToDataTable(result, collectionName);
            }
            catch (Exception e)
            {
                throw ErrorMessages3.WrapException(e);
            }
        }

        /// <summary>
        /// Close runs only on explicit disposal; finalizer-driven disposal goes straight to the
        /// base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The pooling flag is read from the current ActiveConnection and defaults to false when
        /// the property cannot be parsed. With pooling on, the pool is initialized, and a
        /// connection keyed by the default connection's connection string replaces
        /// ActiveConnection. The default connection's properties are then cleared through
        /// RemovePropertiesByPrefix(null). Without pooling, the default connection is opened in
        /// place.
        /// </summary>
        public override void Open()
        {
            bool pooling = ParseBool(ActiveConnection.GetConnectionProperty(ConnectionPool.UseConnectionPooling), false);
            if (pooling)
            {
                ConnectionPool.Initialize(ConnectionDefaults.l);
                ActiveConnection = (CacheDataConnection)ConnectionPool.Instance.Acquire(ActiveConnection.BuildConnectionString(false, false));
                defaultConnection.RemovePropertiesByPrefix(null);
            }
            else
            {
                ActiveConnection.Open();
            }
        }

        /// <summary>
        /// The pooling flag is read from whatever ActiveConnection now is, which after a pooled
        /// Open is the acquired connection. A pooled connection is handed back with ReleaseConn
        /// when a pool instance exists, and otherwise it is closed directly.
        /// </summary>
        public override void Close()
        {
            bool pooling = ParseBool(ActiveConnection.GetConnectionProperty(ConnectionPool.UseConnectionPooling), false);
            if (pooling)
            {
                if (ConnectionPool.Instance != null)
                {
                    ConnectionPool.Instance.ReleaseConn(ActiveConnection);
                }
            }
            else
            {
                ActiveConnection.Close();
            }
        }

        /// <summary>
        /// Throws error 200 while the connection is open; only the state of ActiveConnection is
        /// checked.
        /// </summary>
        internal void EnsureConnectionClosed()
        {
            if (ActiveConnection.IsOpen())
            {
                throw ErrorMessages3.CreateDbException(200, ErrorFactory.f("The connection string cannot be modified after the connection has been opened."), null);
            }
        }

        /// <summary>
        /// Throws error 201 when the connection is closed. Otherwise it lets the connection verify
        /// itself, and any failure surfaces from VerifyConnection.
        /// </summary>
        internal void EnsureConnectionOpen()
        {
            if (!ActiveConnection.IsOpen())
            {
                throw ErrorMessages3.CreateDbException(201, ErrorMessages3.FormatMessage("A connection must be opened before it can be tested."));
            }
            ActiveConnection.VerifyConnection();
        }

        /// <summary>
        /// Reads or writes one setting, depending on request.IsBareKey(). Timeout and FlatProcedureResults
        /// go to the connection itself; any other key is kept case-insensitively in the local
        /// settings table. A read of an unknown key, and every write, returns an empty string.
        /// </summary>
        internal string GetConnectionSetting(AttributeParser request)
        {
            if (request.NameEquals("Timeout"))
            {
                if (request.IsBareKey())
                {
                    return IntToString(ActiveConnection.GetTimeout());
                }
                // A Timeout write passes the value on as a connection property and then falls
                // through to the shared empty-string return.
                ActiveConnection.SetConnectionProperty("Timeout", request.GetValue());
            }
            else if (request.NameEquals("FlatProcedureResults"))
            {
                if (request.IsBareKey())
                {
                    // The answer is the text "True" or "False", taken from the connection's
                    // suppress-errors flag that writes to FlatProcedureResults set.
                    return ActiveConnection.IsSuppressingErrors() ? "True" : "False";
                }
                ActiveConnection.SetSuppressErrors(request.AsBool());
            }
            else
            {
                // Lower-casing makes "Foo" and "FOO" share one entry.
                string key = Utilities.ToLowerInvariant(request.GetName());
                if (settings.ContainsKey(key))
                {
                    if (request.IsBareKey())
                    {
                        return (string)settings[key];
                    }
                    settings[key] = request.GetRawValue();
                }
                else if (!request.IsBareKey())
                {
                    settings.Add(key, request.GetRawValue());
                }
            }
            return "";
        }

        /// <summary>
        /// Each statement comes from the lazily created command factory and is bound to the
        /// connection active at the time of the call.
        /// </summary>
        internal StatementBase CreateCommand2(int kind, string sql)
        {
            StatementBase statement = GetCommandFactory().CreateStatement(ActiveConnection, kind, sql);
            return statement;
        }

        internal CommandFactory GetCommandFactory()
        {
            if (commandFactory == null)
            {
                commandFactory = ActiveConnection.CreateMetadataProvider();
            }
            return commandFactory;
        }

        internal CacheDataConnection GetActiveConnection()
        {
            return ActiveConnection;
        }

        /// <summary>
        /// Fewer than three restrictions filter only on table name. Three or four fill catalog,
        /// schema and table, and a fourth adds the column. For example, {null, "dbo", "ORDERS",
        /// "ID%"} filters schema, table and column and leaves catalog unfiltered.
        /// </summary>
        IResultSet GetColumns(string[] restrictions)
        {
            ActiveConnection.SetAttribute("ADOConnectionImpl.GetColumns(" + FormatRestrictions(restrictions) + ")", DefaultTraceLevel);

            string[] names, values;
            string column = null, catalog = null,
                table = null, schema = null;
            if (restrictions.Length < 3)
            {
                table = restrictions[0];
            }
            else if (!(restrictions.Length != 3 && restrictions.Length != 4))
            {
                catalog = restrictions[0];
                schema = restrictions[1];
                table = restrictions[2];
            }
            if (restrictions.Length == 4)
            {
                column = restrictions[3];
            }
            // QueryCatalog maps these names onto the column definitions case-insensitively. A name
            // with no matching definition is placed in the WHERE clause exactly as written.
            names = new string[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "ColumnName" };
            values = new string[] { catalog, schema, table, column, };

            return QueryCatalog("sys_tablecolumns", names, values, SchemaHelper2.InformationSchemaColumns);
        }

        IResultSet GetTables(string[] restrictions)
        {
            ActiveConnection.SetAttribute("ADOConnectionImpl.GetTables(" + FormatRestrictions(restrictions) + ")", DefaultTraceLevel);
            return GetTablesOrViews(restrictions, SchemaHelper2.TableSchemaColumns);
        }

        /// <summary>
        /// With three or more restrictions, the fourth (TableType) is accepted by validation but
        /// ignored here; only catalog, schema and table filter sys_views.
        /// </summary>
        IResultSet GetViews(string[] restrictions)
        {
            ActiveConnection.SetAttribute("ADOConnectionImpl.GetViews(" + FormatRestrictions(restrictions) + ")", DefaultTraceLevel);
            string table = null, catalog = null, schema = null;
            if (restrictions.Length < 3)
            {
                table = restrictions[0];
            }
            else if (restrictions.Length >= 3)
            {
                catalog = restrictions[0];
                schema = restrictions[1];
                table = restrictions[2];
            }

            string[] names, values;
            names = new string[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME" };
            values = new string[] { catalog, schema, table };

            return QueryCatalog("sys_views", names, values, SchemaHelper2.ViewSchemaColumns);
        }

        /// <summary>
        /// Two restrictions still filter only on the first one, as procedure name; exactly three
        /// fill catalog, schema and procedure.
        /// </summary>
        IResultSet GetProcedures(string[] restrictions)
        {
            ActiveConnection.SetAttribute("ADOConnectionImpl.GetProcedures(" + FormatRestrictions(restrictions) + ")", DefaultTraceLevel);

            string procedure = null, catalog = null, schema = null;
            if (restrictions.Length < 3)
            {
                procedure = restrictions[0];
            }
            else if (restrictions.Length == 3)
            {
                catalog = restrictions[0];
                schema = restrictions[1];
                procedure = restrictions[2];
            }

            string[] names, values;
            names = new string[] { "CatalogName", "SchemaName", "ProcedureName" };
            values = new string[] { catalog, schema, procedure };

            return QueryCatalog("sys_procedures", names, values, SchemaHelper2.ProcedureSchemaColumns);
        }

        /// <summary>
        /// One restriction or the third of three names the procedure; two restrictions apply no
        /// filter. Rows are then merged per procedure and parameter name, compared
        /// case-insensitively. When the same parameter appears once as IN and once as OUT, the
        /// first row kept is rewritten to INOUT. Any other repeat is dropped.
        /// </summary>
        IResultSet GetProcedureParameters(string[] restrictions)
        {
            ActiveConnection.SetAttribute("ADOConnectionImpl.GetProcedureParameters(" + FormatRestrictions(restrictions) + ")", DefaultTraceLevel);

            string procedure = null;
            if (restrictions.Length == 1)
            {
                procedure = restrictions[0];
            }
            else if (restrictions.Length == 3)
            {
                procedure = restrictions[2];
            }

            string[] names, values;
            names = new string[] { "ProcedureName" };
            values = new string[] { procedure };

            IResultSet parameters = QueryCatalog("sys_procedureparameters", names, values, SchemaHelper2.ProcedureParameterColumns);
            // A null result or missing metadata is returned unchanged, without merging.
            if (parameters == null)
            {
                return parameters;
            }
            ColumnInfo[] metadata = parameters.GetMetadata();
            if (metadata == null)
            {
                return parameters;
            }

            RowSetBuilder builder = new RowSetBuilder(parameters.GetMetadata());
            if (parameters != null)
            {
                ColumnInfoCollection columns = new ColumnInfoCollection(parameters.GetMetadata());
                int nameIndex = columns.GetOrdinalOf("PARAMETER_NAME"), procedureIndex = columns.GetOrdinalOf("SPECIFIC_NAME"), modeIndex = columns.GetOrdinalOf("PARAMETER_MODE");
                Hashtable seen = new Hashtable();
                while (parameters.Next())
                {
                    // Both names are upper-cased so that the key "P1,@X" matches whatever case
                    // each catalog row used.
                    string parameterName = ((string)parameters.GetValue(nameIndex, 16)).ToUpperInvariant();
                    string procedureName = ((string)parameters.GetValue(procedureIndex, 16)).ToUpperInvariant();
                    string key = procedureName + "," + parameterName;
                    if (seen.ContainsKey(key))
                    {
                        string mode = (string)parameters.GetValue(modeIndex, 16);
                        ObjectList existing = (ObjectList)seen[key];
                        // The stored row copied every column in metadata order, so the mode
                        // column's ordinal also indexes that row.
                        string existingMode = (string)existing.PeekAt(modeIndex);
                        // Both orders count: IN then OUT, or OUT then IN, gives INOUT. Two rows
                        // that are both IN leave the first unchanged.
                        if ((EqualsIgnoreCase(mode, "IN") && EqualsIgnoreCase(existingMode, "OUT")) ||
                                (EqualsIgnoreCase(mode, "OUT") && EqualsIgnoreCase(existingMode, "IN")))
                        {
                            existing.ReplaceAt(modeIndex, "INOUT");
                        }
                    }
                    else
                    {
                        // Only the first occurrence of each key is copied in full and recorded in
                        // seen.
                        ObjectList rowValues = new ObjectList();
                        for (int k = 0; k < metadata.Length; k++)
                        {
                            rowValues.Add(parameters.GetValue(k));
                        }
                        seen.Add(key, rowValues);
                        builder.k(rowValues);
                    }
                }
            }

            return builder;
        }

        IResultSet QueryCatalog(string tableName, string[] names, string[] values, ColumnDefinition[] columns)
        {
            string 
                query = "SELECT * FROM " + tableName + " ", 
                selectSql = "SELECT " + BuildSelectList(columns) + " FROM " + tableName + " ";
            QueryParameterCollection QueryParameters = new QueryParameterCollection();
            if (names != null && values != null)
            {
                // Names and values are paired by position, so arrays of different lengths are
                // rejected with error 500.
                if (values.Length != names.Length)
                {
                    throw ErrorMessages3.CreateDbException(500, ErrorMessages3.FormatMessage("Invalid parameters."));
                }
                bool first = true;
                int[] columnIndexes = MapColumnIndexes(columns, names);
                for (int index = 0; index < names.Length; index++)
                {
                    if (String.IsNullOrEmpty(values[index])) continue;
                    string columnName = names[index];
                    if (columnIndexes[index] != -1)
                    {
                        // When a filter name matches a definition, the WHERE clause uses that
                        // definition's SQL expression instead of the output alias.
                        columnName = columns[columnIndexes[index]].Expression;
                    }
                    if (first)
                    {
                        query = query + " WHERE " + columnName + " LIKE " + "@p" + index;
                        first = false;
                    }
                    else
                    {
                        query = query + " AND " + columnName + " LIKE " + "@p" + index;
                    }
                    QueryParameters.Add(new QueryParameter("p" + index, values[index]));
                }
            }
            StatementBase statement = new ParameterizedCommand(false);
            statement.Initialize(ActiveConnection, SqlParser.Parse(query), 1);

            statement.SetParameters(QueryParameters);
            IResultSet rows = statement.Execute(statement.GetCommandParameters());

            // The selectSql statement is never executed; it is parsed only so the visitor can
            // attach column metadata that the wrapper then applies to the rows from query.
            SqlParser parser = SqlParser.Parse(selectSql);
            parser.GetStatement().Accept(new ColumnMetadataVisitor2(ActiveConnection, columns));

            return new WrapperResultSet(rows, parser.GetStatement(), ActiveConnection);
        }

        /// <summary>
        /// Returns the first column of the first row as text, or an empty string when there is no
        /// row or the value is null. The metadata flag methods rely on that empty string when a
        /// sys_sqlinfo entry is missing.
        /// </summary>
        string QueryScalar(string sql)
        {
            StatementBase statement = CreateCommand2(1, sql);
            IResultSet result = statement.Execute(statement.GetCommandParameters());
            if (result.Next())
            {
                object value = result.GetValue(0);
                if (value == null)
                {
                    return "";
                }
                return value.ToString();
            }

            return "";
        }

        /// <summary>
        /// The allowed restriction count for a collection is the number of column specs in its
        /// definition. For example, Procedures defines three, so four restrictions fail with error
        /// 500, and so does a name that is not defined.
        /// </summary>
        void ValidateRestrictions(string collectionName, string[] restrictions)
        {
            // Called for its side effect of filling the static metadataCollections list before the
            // loop reads it.
            GetMetadataCollections();
            bool found = false;
            int restrictionCount = -1;
            foreach (TableDefinition definition in metadataCollections)
            {
                if (EqualsIgnoreCase(definition.Name, collectionName))
                {
                    found = true;
                    restrictionCount = definition.Columns.Length;
                }
            }
            if (!found)
                throw ErrorMessages3.CreateDbException(500, string.Format("The requested collection ({0}) is not defined.", collectionName));
            if (restrictions != null && restrictions.Length > restrictionCount)
                throw ErrorMessages3.CreateDbException(500, string.Format("More restrictions were provided than the requested schema ('{0}') supports.", collectionName));
        }

        /// <summary>
        /// Catalog, schema and table come from the first three restrictions, and a fourth picks the
        /// source. A null fourth queries sys_tablesviews inside a multiple-result wrapper. "TABLE"
        /// or "BASE TABLE" queries sys_tables and "VIEW" queries sys_views, both matched
        /// case-insensitively. Any other type returns all of sys_tables with no filter at all.
        /// </summary>
        IResultSet GetTablesOrViews(string[] restrictions, ColumnDefinition[] columns)
        {
            string table = null, catalog = null, schema = null;
            int kind = 0;
            if (restrictions != null && restrictions.Length > 0)
            {
                // Tables allows four restrictions after validation, so copying into a four-slot
                // array always fits; unused slots stay null.
                string[] padded = new string[4];
                restrictions.CopyTo(padded, 0);
                if (restrictions.Length < 3)
                {
                    table = padded[0];
                }
                else
                {
                    catalog = restrictions[0];
                    schema = restrictions[1];
                    table = restrictions[2];
                }
            }

            if (restrictions.Length > 3)
            {
                if (restrictions[3] == null)
                {
                    kind = 0;
                }
                else if (string.Compare("TABLE", restrictions[3], true) == 0 ||
                    string.Compare("BASE TABLE", restrictions[3], true) == 0)
                {
                    kind = 1;
                }
                else if (string.Compare("VIEW", restrictions[3], true) == 0)
                {
                    kind = 2;
                }
                else
                {
                    // An unrecognised table type drops even the catalog, schema and table filters,
                    // because null names and values turn filtering off.
                    return QueryCatalog("sys_tables", null, null, columns);
                }
            }

            string[] names, values;
            names = new string[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME" };
            values = new string[] { catalog, schema, table };

            switch (kind)
            {
                case 1:
                    return QueryCatalog("sys_tables", names, values, columns);
                case 2:
                    return QueryCatalog("sys_views", names, values, columns);
                default:
                    Asn1Codec.MultipleResultSet2 wrapper = new Asn1Codec.MultipleResultSet2();
                    wrapper.AddResultSet(QueryCatalog("sys_tablesviews", names, values, columns));
                    return wrapper;
            }
        }

        /// <summary>
        /// Only exactly four restrictions fill catalog, schema and column; with one to three, only
        /// the first is used, as table name.
        /// </summary>
        IResultSet GetViewColumns(string[] restrictions)
        {
            ActiveConnection.SetAttribute("ADOConnectionImpl.GetViewColumns(" + FormatRestrictions(restrictions) + ")", DefaultTraceLevel);

            string[] names, values;
            string column = null, catalog = null, schema = null, table = null;
            if (restrictions.Length < 4)
            {
                table = restrictions[0];
            }
            else if (restrictions.Length == 4)
            {
                catalog = restrictions[0];
                schema = restrictions[1];
                table = restrictions[2];
                column = restrictions[3];
            }
            names = new string[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "ColumnName" };
            values = new string[] { catalog, schema, table, column };

            return QueryCatalog("sys_viewcolumns", names, values, SchemaHelper2.ColumnSchemaWithViewName);
        }

        IResultSet GetDataSourceInformation()
        {
            ActiveConnection.SetAttribute("ADOConnectionImpl.GetDataSourceInformation()", DefaultTraceLevel);

            // The row is built once and cached in an instance field, so the quote characters, join
            // and GROUP BY flags come from this connection.
            if (dataSourceInformation == null)
            {
                ObjectList row = new ObjectList();
                row.Add("false");
                row.Add("true");
                // On the first call, the quote characters and the join and GROUP BY flags each run
                // a query against sys_sqlinfo; these values are stored by position and must line
                // up with SchemaHelper2.ColumnMetaColumns.
                row.Add(GetIdentifierQuoteOpenChar());
                row.Add(GetIdentifierQuoteCloseChar());
                row.Add("@");
                row.Add("true");
                row.Add("false");
                row.Add("false");
                row.Add("false");
                row.Add("false");
                row.Add("false");
                row.Add("false");
                row.Add("false");
                row.Add(GetOuterJoinCapabilities());
                row.Add(@"^[\p{Lo}\p{Lu}\p{Ll}\p{Lm}_@#][\p{Lo}\p{Lu}\p{Ll}\p{Lm}\p{Nd}\uff3f_@#\$]*(?=\s+|$)");
                string pattern = null;
                if (ActiveConnection != null)
                {
                    pattern = ActiveConnection.GetConnectionProperty("DSIParameterNamePattern");
                }
                // When the connection has no DSIParameterNamePattern, or it is empty, the pattern
                // falls back to "{0}".
                row.Add(string.IsNullOrEmpty(pattern) ? "{0}" : pattern);
                row.Add("180");
                row.Add(GetDataSourceProductName());
                row.Add(GetDataSourceProductVersion());
                row.Add("1");
                row.Add(GetGroupBySupport());
                // The dialect comes from configuration, with "Sqlite" as the fallback.
                row.Add(MySqlDbOptions.Config.GetConfigAsString(DbOptions.Dialect, "Sqlite"));
                ObjectList rows = new ObjectList();
                rows.Add(row);
                dataSourceInformation = rows;
            }

            return BuildResultSet(SchemaHelper2.ColumnMetaColumns, dataSourceInformation);
        }

        IResultSet GetMetadataCollection()
        {
            ActiveConnection.SetAttribute("ADOConnectionImpl.GetMetadataCollection()", DefaultTraceLevel);
            return BuildResultSet(SchemaHelper2.MetaDataCollectionColumns, GetMetadataCollectionRows());
        }

        IResultSet GetRestrictions()
        {
            ActiveConnection.SetAttribute("ADOConnectionImpl.GetRestrictions()", DefaultTraceLevel);
            return BuildResultSet(SchemaHelper2.RestrictionColumns, GetRestrictionRows());
        }

        /// <summary>
        /// One or two restrictions filter on table name only, and three or more fill catalog,
        /// schema and table; the fourth (index name) is not used as a filter.
        /// </summary>
        IResultSet GetIndexes(string[] restrictions)
        {
            ActiveConnection.SetAttribute("ADOConnectionImpl.GetIndexes(" + FormatRestrictions(restrictions) + ")", DefaultTraceLevel);

            string table = null, catalog = null, schema = null;
            if (!(restrictions == null || restrictions.Length <= 0))
            {
                string[] copy = new string[restrictions.Length];
                restrictions.CopyTo(copy, 0);
                if (restrictions.Length < 3)
                {
                    table = copy[0];
                }
                else
                {
                    catalog = restrictions[0];
                    schema = restrictions[1];
                    table = restrictions[2];
                }
            }

            string[] names, values;
            names = new string[] { "INDEX_CATALOG", "INDEX_SCHEMA", "TABLE_NAME" };
            values = new string[] { catalog, schema, table };

            return QueryCatalog("sys_indexes", names, values, SchemaHelper2.IndexSchemaColumns);
        }

        /// <summary>
        /// Reads the same sys_indexes table as GetIndexes with the same filters, but shapes the
        /// result with the index-column definitions instead.
        /// </summary>
        IResultSet GetIndexColumns(string[] restrictions)
        {
            ActiveConnection.SetAttribute("ADOConnectionImpl.GetIndexColumns(" + FormatRestrictions(restrictions) + ")", DefaultTraceLevel);

            string table = null, catalog = null, schema = null;
            if (restrictions != null && restrictions.Length > 0)
            {
                string[] copy = new string[restrictions.Length];
                restrictions.CopyTo(copy, 0);
                if (restrictions.Length < 3)
                {
                    table = copy[0];
                }
                else
                {
                    catalog = restrictions[0];
                    schema = restrictions[1];
                    table = restrictions[2];
                }
            }

            string[] names, values;
            names = new string[] { "INDEX_CATALOG", "INDEX_SCHEMA", "TABLE_NAME" };
            values = new string[] { catalog, schema, table };

            return QueryCatalog("sys_indexes", names, values, SchemaHelper2.IndexColumnSchemaColumns);
        }

        /// <summary>
        /// The constant "TRUE" filter on IsForeignKey is always applied, so only key columns
        /// flagged as foreign keys are returned; catalog, schema and table are added only when
        /// three restrictions are given.
        /// </summary>
        IResultSet GetForeignKeys(string[] restrictions)
        {
            ActiveConnection.SetAttribute("ADOConnectionImpl.GetForeignKeys(" + FormatRestrictions(restrictions) + ")", DefaultTraceLevel);

            string table = null, catalog = null, schema = null;
            if (restrictions.Length < 3)
            {
                table = restrictions[0];
            }
            else if (restrictions.Length == 3)
            {
                catalog = restrictions[0];
                schema = restrictions[1];
                table = restrictions[2];
            }

            string[] names, values;
            names = new string[] { "IsForeignKey", "TABLE_CAT", "TABLE_SCHEM", "TABLE_NAME" };
            values = new string[] { "TRUE", catalog, schema, table };

            return QueryCatalog("sys_keycolumns", names, values, SchemaHelper2.ForeignKeySchemaColumns);
        }

        /// <summary>
        /// The rows are built from SchemaHelper2.GetSupportedTypes on first use and are then reused
        /// by every instance.
        /// </summary>
        IResultSet GetDataTypes()
        {
            ActiveConnection.SetAttribute("ADOConnectionImpl.GetDataTypes()", DefaultTraceLevel);

            if (dataTypes == null)
            {
                ObjectList rows = new ObjectList();

                foreach (var type in SchemaHelper2.GetSupportedTypes())
                {
                    rows.Add(BuildDataTypeRow(type));
                }
                dataTypes = rows;
            }

            return BuildResultSet(SchemaHelper2.DataTypeSchemaColumns, dataTypes);
        }

        IResultSet GetReservedWords()
        {
            ActiveConnection.SetAttribute("ADOConnectionImpl.GetReservedWords()", DefaultTraceLevel);
            // The result has the reserved-word columns but never any rows.
            return BuildResultSet(SchemaHelper2.ReservedWordColumns, new ObjectList());
        }

        IResultSet GetConnectionProperties()
        {
            ActiveConnection.SetAttribute("ADOConnectionImpl.GetConnectionProperties()", DefaultTraceLevel);
            // Returns the whole sys_connection_props table, because null names and values apply no
            // filter.
            return QueryCatalog("sys_connection_props", null, null, SchemaHelper2.DataSourceInfoColumns);
        }

        /// <summary>
        /// Always includes Supported and adds flags by substring match on the sys_sqlinfo value.
        /// For example, "NO_RELATION" gives Supported | NoRelation, and an empty answer gives
        /// Supported alone.
        /// </summary>
        int GetGroupBySupport()
        {
            GroupByFlags flags = GroupByFlags.Supported;
            string groupBy = QueryScalar("SELECT VALUE FROM sys_sqlinfo WHERE NAME = 'GROUP_BY'");
            if (groupBy.Contains("NO_RELATION"))
            {
                flags |= GroupByFlags.NoRelation;
            }
            if (groupBy.Contains("EQUALS_SELECT"))
            {
                flags |= GroupByFlags.EqualsSelect;
            }
            return (int)flags;
        }

        /// <summary>
        /// Each join kind is found by substring match, so a value such as "LEFT,FULL" gives Left |
        /// Full; a missing entry gives None.
        /// </summary>
        int GetOuterJoinCapabilities()
        {
            OuterJoinFlags flags = OuterJoinFlags.None;
            string capabilities = QueryScalar("SELECT VALUE FROM sys_sqlinfo WHERE NAME = 'OJ_CAPABILITIES'");
            if (capabilities.Contains("LEFT"))
            {
                flags |= OuterJoinFlags.Left;
            }
            if (capabilities.Contains("RIGHT"))
            {
                flags |= OuterJoinFlags.Right;
            }
            if (capabilities.Contains("FULL"))
            {
                flags |= OuterJoinFlags.Full;
            }
            if (capabilities.Contains("INNER"))
            {
                flags |= OuterJoinFlags.Inner;
            }
            return (int)flags;
        }

        /// <summary>
        /// Yields an empty string when sys_sqlinfo has no IDENTIFIER_QUOTE_OPEN_CHAR row or the row
        /// is null, as QueryScalar defines.
        /// </summary>
        string GetIdentifierQuoteOpenChar()
        {
            string quote = QueryScalar("SELECT VALUE FROM sys_sqlinfo WHERE NAME = 'IDENTIFIER_QUOTE_OPEN_CHAR'");
            return quote;
        }

        string GetIdentifierQuoteCloseChar()
        {
            string quote = QueryScalar("SELECT VALUE FROM sys_sqlinfo WHERE NAME = 'IDENTIFIER_QUOTE_CLOSE_CHAR'");
            return quote;
        }

        /// <summary>
        /// Wraps in-memory rows as a result set. Each definition's Name becomes both labels of a
        /// ColumnInfo, with its Precision used for size and SQL type. A SELECT of those names FROM
        /// TABLE_EMPTY is parsed only so the visitor can attach metadata. Each row must be an
        /// ObjectList with values in column order.
        /// </summary>
        WrapperResultSet BuildResultSet(ColumnDefinition[] columns, ObjectList rows)
        {
            try
            {
                ColumnInfo[] columnInfos = new ColumnInfo[columns.Length];
                StringBuilder sql = new StringBuilder();
                sql.Append("SELECT ");
                for (int index = 0; index < columns.Length; index++)
                {
                    if (index > 0)
                    {
                        sql.Append(", ");
                    }
                    sql.Append(columns[index].Name);
                    columnInfos[index] = new ColumnInfo(-1, "", "", "", "", "", columns[index].Name, columns[index].Name, columns[index].Precision, 2000,
                        0,
                        0,
                        SchemaHelper2.ToSqlTypeName(columns[index].Precision, ""),
                        false, false, false,
                        true, true, false, false,
                        null, null, null);
                }
                sql.Append(" FROM TABLE_EMPTY");

                // Build the SQL statement
                SqlParser parser = SqlParser.Parse(sql.ToString());
                parser.GetSelect().Accept(new ColumnMetadataVisitor2(ActiveConnection, columns));

                // Add the provided values to the result set
                RowSetBuilder builder = new RowSetBuilder(columnInfos);
                foreach (object row in rows)
                {
                    // A row that is not an ObjectList fails the cast, and that error is rethrown
                    // through ErrorMessages3.WrapException.
                    builder.k((ObjectList)row);
                }

                return new WrapperResultSet(builder, parser.GetStatement(), ActiveConnection);
            }
            catch (Exception e)
            {
                throw ErrorMessages3.WrapException(e);
            }
        }

        ObjectList ToRow(string[] values)
        {
            ObjectList row = new ObjectList();
            for (int index = 0; index < values.Length; index++)
            {
                row.Add(values[index]);
            }
            return row;
        }

        /// <summary>
        /// Produces a comma-separated list such as "t.name as TABLE_NAME,t.schema as TABLE_SCHEMA",
        /// with no spaces around the commas.
        /// </summary>
        string BuildSelectList(ColumnDefinition[] columns)
        {
            StringBuilder list = new StringBuilder();
            foreach (var column in columns)
            {
                if (list.Length > 0)
                {
                    list.Append(",");
                }
                list.Append(column.Expression + " as " + column.Name);
            }

            return list.ToString();
        }

        /// <summary>
        /// Gives, for each name, the index of the definition whose Name matches it
        /// case-insensitively, or -1 when none does. If several match, the last one wins. For
        /// example, names {"TABLE_NAME", "X"} might map to {2, -1}.
        /// </summary>
        int[] MapColumnIndexes(ColumnDefinition[] columns, string[] names)
        {
            int[] indexes = new int[names.Length];
            for (int nameIndex = 0; nameIndex < names.Length; nameIndex++)
            {
                indexes[nameIndex] = -1;
                for (int columnIndex = 0; columnIndex < columns.Length; columnIndex++)
                {
                    if (EqualsIgnoreCase(names[nameIndex], columns[columnIndex].Name))
                    {
                        indexes[nameIndex] = columnIndex;
                    }
                }
            }
            return indexes;
        }

        /// <summary>
        /// Trace text only: {null, "T1"} becomes "null,'T1'". The array is read without a null
        /// check.
        /// </summary>
        string FormatRestrictions(string[] restrictions)
        {
            StringBuilder text = new StringBuilder();
            foreach (string restriction in restrictions)
            {
                if (text.Length > 0)
                {
                    text.Append(",");
                }
                text.Append(restriction == null ? "null" : "'" + restriction + "'");
            }

            return text.ToString();
        }

        /// <summary>
        /// Values are positional and must match SchemaHelper2.DataTypeSchemaColumns. The boolean
        /// columns are stored as the text "True" or "False". For typeof(string), the row holds
        /// "String", "False" for the first flag, "True" for the second and third, "False" for the
        /// unsigned check, and a single quote as both prefix and suffix.
        /// </summary>
        ObjectList BuildDataTypeRow(Type t)
        {
            ObjectList row = new ObjectList();
            row.Add(t.Name);
            row.Add((int)SchemaHelper.ToDbType(t));
            row.Add(null);
            row.Add(null);
            row.Add(null);
            row.Add(t.ToString());
            row.Add(null);
            row.Add("TRUE");
            row.Add(null);
            row.Add(null);
            row.Add("" + (t != typeof(string)));
            row.Add(null);
            row.Add("" + (t.IsPrimitive || t == typeof(string)));
            row.Add(null);
            row.Add("TRUE");
            row.Add("" + (t != typeof(object)));
            row.Add(null);
            row.Add("" + (t == typeof(byte) || t == typeof(UInt16) || t == typeof(UInt32) || t == typeof(UInt64)));
            row.Add(t == typeof(string) ? "'" : null);
            row.Add(t == typeof(string) ? "'" : null);
            row.Add(null);
            row.Add(null);
            return row;
        }

        // Generates the cached set of data for the meta data collections.
        ObjectList GetMetadataCollections()
        {
            if (metadataCollections == null)
            {
                ObjectList collections = new ObjectList();
                // Every collection in this list, in this order, is what validation accepts and
                // what the MetaDataCollections and Restrictions collections report. The number of
                // ColumnSpec entries sets how many restrictions each collection allows.
                collections.Add(new TableDefinition(MetaDataCollectionNames.DataSourceInformation, new ColumnSpec[0]));
                collections.Add(new TableDefinition(MetaDataCollectionNames.Tables, new ColumnSpec[] {
                    new ColumnSpec("Catalog", 0),
                    new ColumnSpec("Schema", 1),
                    new ColumnSpec("Table", 2),
                    new ColumnSpec("TableType", 3),
                }, 3));
                collections.Add(new TableDefinition(MetaDataCollectionNames.DataTypes, new ColumnSpec[0]));
                collections.Add(new TableDefinition(MetaDataCollectionNames.ReservedWords, new ColumnSpec[0]));
                collections.Add(new TableDefinition(MetaDataCollectionNames.ConnectionProperties, new ColumnSpec[0]));
                collections.Add(new TableDefinition(MetaDataCollectionNames.Columns, new ColumnSpec[] {
                    new ColumnSpec("Catalog", 0),
                    new ColumnSpec("Schema", 1),
                    new ColumnSpec("Table", 2),
                    new ColumnSpec("Column", 3),
                }));
                collections.Add(new TableDefinition(MetaDataCollectionNames.Views, new ColumnSpec[] {
                    new ColumnSpec("Catalog", 0),
                    new ColumnSpec("Schema", 1),
                    new ColumnSpec("Table", 2),
                    new ColumnSpec("TableType", 3),
                }));
                collections.Add(new TableDefinition(MetaDataCollectionNames.ViewColumns, new ColumnSpec[] {
                    new ColumnSpec("Catalog", 0),
                    new ColumnSpec("Schema", 1),
                    new ColumnSpec("Table", 2),
                    new ColumnSpec("Column", 3),
                }));
                collections.Add(new TableDefinition(MetaDataCollectionNames.Procedures, new ColumnSpec[] {
                    new ColumnSpec("Catalog", 0),
                    new ColumnSpec("Schema", 1),
                    new ColumnSpec("Name", 2),
                }));
                collections.Add(new TableDefinition(MetaDataCollectionNames.ProcedureParameters, new ColumnSpec[] {
                    new ColumnSpec("Catalog", 0),
                    new ColumnSpec("Schema", 1),
                    new ColumnSpec("Name", 2),
                }));
                collections.Add(new TableDefinition(MetaDataCollectionNames.Indexes, new ColumnSpec[] {
                    new ColumnSpec("Catalog", 0),
                    new ColumnSpec("Schema", 1),
                    new ColumnSpec("Table", 2),
                    new ColumnSpec("Name", 3),
                }));
                collections.Add(new TableDefinition(MetaDataCollectionNames.IndexColumns, new ColumnSpec[] {
                    new ColumnSpec("Catalog", 0),
                    new ColumnSpec("Schema", 1),
                    new ColumnSpec("Table", 2),
                    new ColumnSpec("TableUniqueKey", 3),
                    new ColumnSpec("Name", 4),
                }));
                collections.Add(new TableDefinition(MetaDataCollectionNames.ForeignKeys, new ColumnSpec[] {
                    new ColumnSpec("Catalog", 0),
                    new ColumnSpec("Schema", 1),
                    new ColumnSpec("Table", 2),
                }));
                collections.Add(new TableDefinition(MetaDataCollectionNames.MetaDataCollections, new ColumnSpec[0]));
                collections.Add(new TableDefinition(MetaDataCollectionNames.Restrictions, new ColumnSpec[0]));
                metadataCollections = collections;
            }
            return metadataCollections;
        }

        // Get a copy of the metadata collection.
        ObjectList GetMetadataCollectionRows()
        {
            ObjectList collections = GetMetadataCollections();
            ObjectList rows = new ObjectList();

            foreach (TableDefinition definition in collections)
            {
                // Each row holds the collection name followed by its ColumnCount, written twice as
                // text.
                rows.Add(ToRow(new string[] { definition.Name, "" + definition.ColumnCount, "" + definition.ColumnCount }));
            }

            return rows;
        }

        /// <summary>
        /// Emits one row per restriction spec: the collection name, the spec's Name, Description
        /// and Size. Collections with an empty spec array contribute no rows.
        /// </summary>
        ObjectList GetRestrictionRows()
        {
            ObjectList collections = GetMetadataCollections();
            ObjectList rows = new ObjectList();

            foreach (TableDefinition definition in collections)
            {
                foreach (var column in definition.Columns)
                {
                    rows.Add(ToRow(new string[] { definition.Name, column.Name, column.Description, "" + column.Size }));
                }
            }

            return rows;
        }

        /// <summary>
        /// Returns false only for the four offline collections, compared with the invariant culture
        /// ignoring case; any other name, including an unknown one, needs an open connection.
        /// </summary>
        static bool RequiresConnection(string collectionName)
        {
            foreach (string name in offlineCollections)
            {
                if (name.Equals(collectionName, StringComparison.InvariantCultureIgnoreCase))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Packs the code and message into ErrorEventArgs and raises InfoMessageHandler; when no
        /// handler is set, nothing happens.
        /// </summary>
        void IDelayPolicy.SetTimeout(string message, int code)
        {
            InfoMessageHandler?.Invoke(this, new ErrorEventArgs(code, message));
        }

        void ITransformListener.OnTransforming(TransformEventArgs _args)
        {
            // DynamicInvoke binds its arguments at run time, so a handler with a different
            // parameter list fails only when the event fires.
            TransformStartHandler?.DynamicInvoke(this, _args);
        }

        void ITransformListener.OnTransformed(TransformEventArgs _args)
        {
            TransformEndHandler?.DynamicInvoke(this, _args);
        }
    }
}
