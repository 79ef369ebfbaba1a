/*
 * Base for data access classes that, besides their abstract metadata and query members, can
 * generate schema files by running the CreateSchema.mirorel script through a ServiceManager.
 * Connect generates files when the GenerateSchemaFiles connection property is OnStart, for every
 * table of the connection's schema, or of every schema when multiple schemas are supported.
 * GetColumns generates one file, for the table asked for, when the property is OnUse.
 * SetConnection has to come first, since every path reads the stored CacheDataConnection.
 * Generation failures are recorded on the connection with SetAttribute instead of being thrown.
 */
using System;

namespace SqlFunctions {
    internal abstract class DataAccessBase2 : EvdeFen.Sql.IDataAccess, EvdeFen.Sql.IDataNode {
        private DbProvider provider;
        /// <summary>
        /// Created on the first RunScript and reset before each later one.
        /// </summary>
        private ServiceManager serviceManager;
        private CacheDataConnection connection;
        public abstract string[] GetCatalogs();
        public abstract EvdeFen.Sql.SchemaInfo[] GetSchemas(string catalog);
        public abstract EvdeFen.Sql.TableInfo[] GetTables(string catalog, string schema, string table);
        public abstract EvdeFen.Sql.TableInfo[] GetViews(string catalog, string schema, string view);
        public abstract EvdeFen.Sql.SpInfo[] GetProcedures(string catalog, string schema, string procedure);
        public abstract EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure);
        public abstract EvdeFen.Sql.IResultSet PrepareQuery(EvdeFen.Sql.SQLQuery query);
        public abstract EvdeFen.Sql.IResultSet ExecuteQuery(EvdeFen.Sql.SQLQuery query, EvdeFen.Sql.QueryParameterCollection parameters, int maxRows);
        public abstract void TestConnection();
        public abstract void Disconnect();
        public abstract EvdeFen.Sql.IDataAccess GetNext();
        public abstract void SetParent(EvdeFen.Sql.IDataNode parent);
        public abstract EvdeFen.Sql.IDataNode GetParent();
        public virtual void SetConnection(EvdeFen.Sql.IDataConnection dataConnection) {
            // The cast accepts only a CacheDataConnection; a non-null connection of another type
            // raises InvalidCastException.
            connection = (CacheDataConnection)dataConnection;
        }
        /// <summary>
        /// Always returns an empty array. Its only work is generating the table's schema file when
        /// GenerateSchemaFiles is OnUse and _ignore_generateschemafiles is false.
        /// </summary>
        public virtual EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table) {
            // isGenerating stops any call made while a schema file is being generated from
            // starting another generation. The finally clears the flag even when generation
            // throws.
            if (!isGenerating) {
                try {
                    isGenerating = true;
                    string mode = connection.GetConnectionProperty("GenerateSchemaFiles");
                    bool ignore = connection.GetBooleanProperty("_ignore_generateschemafiles", false);
                    if (Utilities.EqualsIgnoreCase2("OnUse", mode) && !ignore) {
                        CreateSchemaFile(catalog, schema, table);
                    }
                } finally {
                    isGenerating = false;
                }
            }
            return new EvdeFen.Sql.ColumnInfo[0];
        }
        public virtual EvdeFen.Sql.IndexInfo[] GetIndexes(string catalog, string schema, string table) {
            return new EvdeFen.Sql.IndexInfo[0];
        }
        public virtual void Connect() {
            if (isGenerating) {
                return;
            }
            try {
                isGenerating = true;
                string mode = connection.GetConnectionProperty("GenerateSchemaFiles");
                string ignoreValue = connection.GetConnectionProperty("_ignore_generateschemafiles");
                // Here the ignore flag is read as a string and parsed with false as the default,
                // while GetColumns reads it through GetBooleanProperty.
                bool ignore = Utilities.ParseBool(ignoreValue, false);
                if (Utilities.EqualsIgnoreCase2("OnStart", mode) && !ignore) {
                    // With SupportsMultipleSchemas set, every schema of the connection's catalog
                    // is processed; otherwise only the connection's own catalog and schema are.
                    if (MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false)) {
                        EvdeFen.Sql.SchemaInfo[] schemas = GetSchemas(connection.GetCatalogName());
                        foreach (EvdeFen.Sql.SchemaInfo schema in schemas) {
                            CreateSchemaFiles(schema.GetCatalogName(), schema.GetSchemaName());
                        }
                    } else {
                        CreateSchemaFiles(connection.GetCatalogName(), connection.GetSchemaName());
                    }
                }
            } finally {
                isGenerating = false;
            }
        }
        /// <summary>
        /// Auto-commit always reads as false and the isolation level as 0. The setters and the
        /// transaction calls do nothing.
        /// </summary>
        public bool GetAutoCommit() {
            return false;
        }
        public EvdeFen.Sql.DbOption GetDbOption() {
            return null;
        }
        public void SetAutoCommit(bool autoCommit) {
        }
        public void BeginTransaction() {
        }
        public void CommitTransaction() {
        }
        public void RollbackTransaction() {
        }
        public int GetIsolationLevel() {
            return 0;
        }
        public void SetIsolationLevel(int level) {
        }
        private void CreateSchemaFile(string catalog, string schema, string table) {
            string scriptName = "CreateSchema";
            // The file is named after the table and placed in the connection's schema location, so
            // table Orders gives Orders.rsd there.
            string fileName = table + ".rsd";
            try {
                // A table whose columns come from a script is left alone. If that check throws,
                // the message is recorded on the connection and generation goes ahead.
                ResolvedTableKind source = SqlMetadataHelper.GetColumnSource(connection.GetSchemaLocation(), GetProvider(), table);
                if (source == ResolvedTableKind.Script) {
                    return;
                }
            } catch (Exception ex) {
                connection.SetAttribute(Utilities.GetMessage(ex), 0);
            }
            ExtraInfoMap inputs = new ExtraInfoMap();
            inputs.a("FileName", Utilities.CombinePath(connection.GetSchemaLocation(), fileName));
            // Catalog, schema and table are given to the script inputs only when they are not
            // null.
            if (catalog != null) {
                inputs.a("CatalogName", catalog);
            }
            if (schema != null) {
                inputs.a("SchemaName", schema);
            }
            if (table != null) {
                inputs.a("TableName", table);
            }
            try {
                try {
                    // The write lock brackets the script run and is always released, even when the
                    // script fails.
                    DataAccessBase.GenerateSchemaFilesOption.EnterWriteDefault();
                    this.RunScript(scriptName + ".mirorel", inputs);
                } catch (Exception ex) {
                    connection.SetAttribute(Utilities.GetMessage(ex), 0);
                }
            } finally {
                DataAccessBase.GenerateSchemaFilesOption.ExitWrite();
            }
        }
        private void CreateSchemaFiles(string catalog, string schema) {
            EvdeFen.Sql.TableInfo[] tables = null;
            try {
                // A failure to list tables is recorded and ends the run. Of the listed entries,
                // only those whose type matches TABLE through Utilities.EqualsIgnoreCase2 get a
                // file, so other types such as views are skipped.
                tables = GetTables(catalog, schema, null);
            } catch (Exception ex) {
                connection.SetAttribute(Utilities.GetMessage(ex), 0);
            }
            if (tables == null) {
                return;
            }
            foreach (EvdeFen.Sql.TableInfo table in tables) {
                if (Utilities.EqualsIgnoreCase2("TABLE", table.GetTableType())) {
                    CreateSchemaFile(table.GetCatalogName(), table.GetSchemaName(), table.GetTableName());
                }
            }
        }
        private DbProvider GetProvider() {
            // Resolved once and cached. The fixed default provider name is used unless
            // SupportsMultipleSchemas is enabled and the connection has a non-empty schema name,
            // in which case that name is used instead. Later schema changes do not affect the
            // cached provider.
            if (this.provider == null) {
                string providerName;
                if (!MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas)) {
                    providerName = "MySQL";
                } else {
                    providerName = connection.GetSchemaName();
                    if (Utilities.IsNullOrEmpty(providerName)) {
                        providerName = "MySQL";
                    }
                }
                this.provider = DbProvider.f(providerName);
            }
            return this.provider;
        }
        /// <summary>
        /// Picks the library path for the ServiceManager. It is the connection location if that
        /// folder holds any .dll file, else its bin subfolder if that holds one, else null. Any
        /// error while probing also leaves it null.
        /// </summary>
        private void CreateServiceManager() {
            string libraryPath = null;
            try {
                string location = Utilities.GetFullPathSafe(connection.GetLocation());
                if (!Utilities.IsNullOrEmpty(location)) {
                    string binPath = Utilities.CombinePath(location, "bin");
                    if (Utilities.ListFiles(location, "*.dll").Length != 0) {
                        libraryPath = location;
                    } else if (Utilities.IsDirectory(binPath) && Utilities.ListFiles(binPath, "*.dll").Length != 0) {
                        libraryPath = binPath;
                    }
                }
            } catch (Exception) {
            }
            serviceManager = new ServiceManager((string)null, libraryPath, GetEngineConfiguration());
        }
        /// <summary>
        /// Runs a script for this connection and returns the rows gathered by the RowSet subscribed
        /// to the service manager. A NamedException ends the run, and whatever rows were gathered
        /// by then are returned.
        /// </summary>
        private ExpressionList<Binding> RunScript(string scriptName, ExtraInfoMap inputs) {
            if (serviceManager == null) {
                CreateServiceManager();
            } else {
                serviceManager.Reset();
            }
            RowSet rows = new RowSet();
            try {
                // The script can reach this object through the dataaccess session variable.
                serviceManager.GetSession().SetVariable("dataaccess", this);
                serviceManager.Subscribe(rows);
                inputs.a("@x-http-method", "POST");
                serviceManager.ApplyOptions(inputs);
                string schemaPath = connection.ResolveFilePath(connection.GetSchemaLocation(), false);
                string fileName = Utilities.GetFileName(serviceManager.GetSession(), scriptName);
                string baseName = Utilities.GetFileBaseName(serviceManager.GetSession(), scriptName);
                string script = GetProvider().P(fileName);
                // With no script text for the file, the run records an Invalid object name message
                // and returns an empty list. For example, schema setting dbo and base name Orders
                // give dbo.Orders in that message.
                if (Utilities.IsNullOrEmpty(script)) {
                    string objectName = baseName;
                    string schemaSetting = connection.GetSchemaSetting();
                    if (schemaSetting != null && schemaSetting.Length > 0) {
                        objectName = schemaSetting + "." + objectName;
                    }
                    connection.SetAttribute(MessageCatalog.Format("Invalid object name '{0}'.", new object[] { objectName }), 2);
                    return new ExpressionList<Binding>();
                }
                ElementFactory session = serviceManager.GetSession();
                Asn1Codec.RequestContext context = ((Asn1Codec.OperationContext)session).GetSource();
                Asn1Codec.ScriptDocument parser = new Asn1Codec.ScriptDocument((string)null);
                context.GetResponse().H = true;
                context.GetResponse().O = connection.GetLocation();
                parser.Parse(schemaPath, fileName, script, null, null);
                parser.ExecMIROREL(context);
            } catch (NamedException) {
            }
            return rows.GetRows();
        }
        private static EngineConfiguration GetEngineConfiguration() {
            return TypeResolver.GetInstance();
        }
        private bool isGenerating = false;
        protected DataAccessBase2() {
        }
    }
}
