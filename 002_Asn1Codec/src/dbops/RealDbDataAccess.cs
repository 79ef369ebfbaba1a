/*
 * Runs database access over an ADO.NET DbConnection, with subclasses supplying the dialect pieces:
 * the connection string, the ConnectionProvider factory, the SQL modifier and value normalisation.
 * Connect must run before anything else. It reads the provider and connection string from the
 * IDataConnection properties, opens the connection, and sets autoCommit, realDbModifier and
 * rebuildOptions, which the later calls read. ExecuteQuery rewrites SQL through ResolveSQLText and
 * BuildNativeSQL unless passthrough is on, binds parameters through GetParameterValue and
 * NormalizeValue, and returns a stored-procedure, update-count or reader result set. The metadata
 * methods read ADO.NET GetSchema collections into a SafeResultSet and turn each row into an info
 * object through overridable per-row hooks. The connection, the open transaction and the last
 * command live in instance fields that all of these calls share.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Reflection;
using Asn1Codec;
using EvdeFen.Sql;
using MelmeTro;

namespace dbops
{
    /// <summary>
    /// Abstract base for one database connection. Subclasses must implement the five abstract hooks
    /// below and may override the virtual per-row metadata readers and type mappings to fit their
    /// provider's schema collections.
    /// </summary>
    public abstract class RealDbDataAccess : IDataAccess, IDataNode, IBulkTransfer
    {
        protected internal static readonly string TEMP_TABLE_SUFFIX = "(EVDEFEN)";
        protected internal static readonly string CASE_SENSITIVE_TO_UPPER = "ToUpper";
        protected internal static readonly string CASE_SENSITIVE_TO_LOWER = "ToLower";
        /// <summary>
        /// GetParameterValue passes this flag to NormalizeValue when the connection property
        /// ReplaceInvalidDatesWithNull is true; otherwise it passes 0.
        /// </summary>
        public static readonly int NV_REPLACE_INVALID_DATES_WITH_NULL = 1;
        public static readonly int NV_REPORTS_GMT_TIME = 2;
        /// <summary>
        /// Verbosity levels handed to the logger. Failed executions log at ERROR, and the call
        /// traces throughout this class log at INFO.
        /// </summary>
        public static readonly int VERBOSITY_ERROR = 1;
        public static readonly int VERBOSITY_WARNING = 2;
        public static readonly int VERBOSITY_INFO = 5;

        /// <summary>
        /// Used as the log prefix, as the source of exceptions built by Exception, and inside "not
        /// supported" and "not opened" messages.
        /// </summary>
        protected internal abstract string GetName();
        /// <summary>
        /// Called only by ConvertProxyConnection, with every proxy property copied in under a
        /// lower-cased name.
        /// </summary>
        protected internal abstract string BuildConnectionString(TypedHashtable<string, string> connProps);
        /// <summary>
        /// Called by Connect with a null property table. The returned factory is kept in dbFactory
        /// and later creates the connection, maps DbTypes, builds native statements and supplies
        /// rebuild options.
        /// </summary>
        protected internal abstract ConnectionProvider GetDbFactory(string provider, string connectionString, TypedHashtable<string, string> connProps);
        /// <summary>
        /// Called at the end of Connect. A null result is allowed: BuildNativeSQL then skips the
        /// modify step.
        /// </summary>
        protected internal abstract RealDbModifier GetRealDbModifier();
        /// <summary>
        /// Runs on every non-null parameter value before GetParameterValue's per-type coercion. The
        /// options argument is either 0 or NV_REPLACE_INVALID_DATES_WITH_NULL.
        /// </summary>
        protected internal abstract object NormalizeValue(object value, int dbType, int options);

        /// <summary>
        /// Default column names follow the information-schema layout. Subclasses whose GetSchema
        /// collections use other column names override these readers.
        /// </summary>
        protected internal virtual string GetCatalogNameFromResultSet(SafeResultSet rs)
        {
            return rs.GetString("TABLE_CATALOG");
        }
        protected internal virtual string GetSchemaNameFromResultSet(SafeResultSet rs)
        {
            return rs.GetString("TABLE_SCHEMA");
        }
        /// <summary>
        /// GetSpInfosFromResultSet and GetSpParameterInfosFromResultSet replace their catalog
        /// argument with this value on every row.
        /// </summary>
        protected internal virtual string GetProcedureCatalogNameFromResultSet(SafeResultSet rs)
        {
            return rs.GetString("specific_catalog");
        }

        /// <summary>
        /// Checks four type names first and hands every other name to
        /// SqlMetadataHelper.ResolveTypeCode. For example, "numeric" returns 7, which
        /// GetDataTypeName calls "decimal", and "tinyint" returns 2.
        /// </summary>
        protected internal virtual int GetTypeCode(string dataType)
        {
            if (StringUtil.AreEqual(dataType, "bigint"))
            {
                return 12;
            }
            else if (StringUtil.AreEqual(dataType, "smallint"))
            {
                return 10;
            }
            else if (StringUtil.AreEqual(dataType, "tinyint"))
            {
                return 2;
            }
            else if (StringUtil.AreEqual(dataType, "number") || StringUtil.AreEqual(dataType, "numeric"))
            {
                return 7;
            }

            return SqlMetadataHelper.ResolveTypeCode(dataType);
        }
        /// <summary>
        /// Maps a CLR type to the same codes. Signed and unsigned types of one width share a code
        /// (short and ushort give 10, byte and sbyte give 2), DateTime and DateTimeOffset both give
        /// 6, and any type not listed falls through to 13, which GetDataTypeName calls "object".
        /// </summary>
        protected internal virtual int GetTypeCode(Type clrType)
        {
            if (clrType == typeof(string))
            {
                return 16;
            }
            else if (clrType == typeof(TimeSpan))
            {
                return 17;
            }
            else if (clrType == typeof(sbyte))
            {
                return 2;
            }
            else if (clrType == typeof(ushort))
            {
                return 10;
            }
            else if (clrType == typeof(uint))
            {
                return 11;
            }
            else if (clrType == typeof(ulong))
            {
                return 12;
            }
            else if (clrType == typeof(bool))
            {
                return 3;
            }
            else if (clrType == typeof(byte))
            {
                return 2;
            }
            else if (clrType == typeof(short))
            {
                return 10;
            }
            else if (clrType == typeof(int))
            {
                return 11;
            }
            else if (clrType == typeof(long))
            {
                return 12;
            }
            else if (clrType == typeof(float))
            {
                return 15;
            }
            else if (clrType == typeof(double))
            {
                return 8;
            }
            else if (clrType == typeof(decimal))
            {
                return 7;
            }
            else if (clrType == typeof(DateTime))
            {
                return 6;
            }
            else if (clrType == typeof(DateTimeOffset))
            {
                return 6;
            }
            else if (clrType == typeof(DBNull))
            {
                return 13;
            }
            else if (clrType == typeof(object))
            {
                return 13;
            }

            return 13;
        }

        /// <summary>
        /// Returns the transaction opened by BeginTransaction, or null when none is open or after
        /// commit, rollback or Disconnect.
        /// </summary>
        protected internal DbTransaction GetDbTransaction()
        {
            return transaction;
        }

        /// <summary>
        /// Returns a string, not a bool. GetColumnInfo stores it under "isSearchable" in the
        /// column's extended properties and passes -99 as the type code.
        /// </summary>
        protected internal virtual string IsSearchableType(int typeCode, string typeName)
        {
            return "true";
        }

        /// <summary>
        /// Default format patterns; dialect subclasses override these four getters to match their
        /// database.
        /// </summary>
        protected internal virtual string GetValidTimestampFormat()
        {
            return "yyyy-MM-dd HH:mm:ss.SSS";
        }

        protected internal virtual string GetValidDateTimeFormat()
        {
            return "MM/dd/yyyy HH:mm:ss";
        }

        protected internal virtual string GetValidDateFormat()
        {
            return "yyyy-MM-dd";
        }

        protected internal virtual string GetValidTimeFormat()
        {
            return "HH:mm:ss";
        }

        /// <summary>
        /// ExecuteQuery and ExecuteSimpleQuery both call this with commandTimeout, which is 30
        /// unless Connect read a "commandtimeout" property. ADO.NET takes this value in seconds.
        /// </summary>
        protected internal virtual void ApplyStatementTimeout(DbCommand statement, int timeout)
        {
            statement.CommandTimeout = timeout;
        }

        /// <summary>
        /// Maps a parameter_mode value as follows: IN gives 1, OUT gives 4, and INOUT or IN/OUT
        /// give 2. Anything else, including null, gives 0. ToQueryParameterDirection later turns 1,
        /// 2 and 4 into directions 0, 2 and 1.
        /// </summary>
        protected internal virtual int GetParameterTypeByName(string typeStr)
        {
            if (StringUtil.AreEqual("IN", typeStr))
            {
                return 1;
            }
            else if (StringUtil.AreEqual("OUT", typeStr))
            {
                return 4;
            }
            else if (StringUtil.AreEqual("INOUT", typeStr) || StringUtil.AreEqual("IN/OUT", typeStr))
            {
                return 2;
            }
            return 0;
        }

        /// <summary>
        /// A non-null catalog acts as a filter. Rows from another catalog return null, and
        /// GetSchemaInfosFromResultSet drops null results. A null catalog accepts every row.
        /// </summary>
        protected internal virtual SchemaInfo GetSchemaInfo(SafeResultSet rs, string catalog)
        {
            string catalogName = GetCatalogNameFromResultSet(rs);
            string schemaName = GetSchemaNameFromResultSet(rs);
            if (catalog != null && !StringUtil.IsEqual(catalog, catalogName))
            {
                return null;
            }
            return new SchemaInfo(catalogName, schemaName, null);
        }

        /// <summary>
        /// The catalog and schema arguments are not used here; both are read again from the row.
        /// The type label comes from isTableOnly because GetTables already restricted the
        /// collection to base tables or to views.
        /// </summary>
        protected internal virtual TableInfo GetTableInfo(SafeResultSet rs, string catalog, string schema, bool isTableOnly)
        {
            string catalogName = GetCatalogNameFromResultSet(rs);
            string schemaName = GetSchemaNameFromResultSet(rs);
            return new TableInfo(catalogName, schemaName, rs.GetString("table_name"), isTableOnly ? "TABLE" : "VIEW", null, null, false, null);
        }

        /// <summary>
        /// Each row yields one key column name. GetPrimaryKeysFromResultSet skips empty results.
        /// </summary>
        protected internal virtual string GetPrimaryKey(SafeResultSet rs, string catalog, string schema, string table)
        {
            return rs.GetString("column_name");
        }

        /// <summary>
        /// Each of catalog, schema and table falls back to the matching argument when the row gives
        /// no value for it.
        /// </summary>
        protected internal virtual ColumnInfo GetColumnInfo(SafeResultSet rs, TypedList<string> pKeys, string catalog, string schema, string table)
        {
            string catalogName = rs.GetString("table_catalog", catalog);
            string schemaName = rs.GetString("table_schema", schema);
            string tableName = rs.GetString("table_name", table);
            string columnName = rs.GetString("column_name");
            int dataType = GetTypeCode(rs.GetString("data_type"));
            bool isIdentity = rs.GetInt("is_identity", 0) > 0;
            // The size is the first value present among datetime_precision, numeric_precision and
            // character_maximum_length, else 2000. For example, a row holding only
            // character_maximum_length 50 gives 50, and a row holding none of the three gives
            // 2000.
            int columnSize = rs.GetInt("datetime_precision", rs.GetInt("numeric_precision", rs.GetInt("character_maximum_length", 2000)));
            string isSearchable = IsSearchableType(-99, rs.GetString("data_type"));
            ObjectHashtable extendedProperties = new ObjectHashtable();
            extendedProperties.Put("isSearchable", isSearchable);
            // Code 3, which GetDataTypeName calls "boolean", always gets size 1 whatever the row
            // says.
            if (dataType == 3)
            {
                columnSize = 1;
            }
            int ordinal = rs.GetInt("ordinal_position");
            // Builds a bracketed four-part name, for example [Sales].[dbo].[Orders].[Id]. The key
            // flag is set when pKeys contains the column name exactly as the row gives it.
            string qualifiedName = string.Format("[{0}].[{1}].[{2}].[{3}]", catalogName, schemaName, tableName, columnName);
            return new ColumnInfo(ordinal, qualifiedName, catalogName, schemaName, tableName, null, columnName, null, dataType, columnSize,
                SchemaInfo2.AdjustForLength(dataType, columnSize), rs.GetInt("numeric_scale"), GetDataTypeName(dataType), false, true, false,
                StringUtil.ToBoolean(rs.GetString("is_nullable"), false), rs.GetBool("ISREADONLY"), pKeys.Contains(columnName), isIdentity, null, null, extendedProperties);
        }

        /// <summary>
        /// The catalog argument has already been read from the row by the caller. The schema falls
        /// back to the argument when the row has no specific_schema.
        /// </summary>
        protected internal virtual SpInfo GetSpInfo(SafeResultSet rs, string catalog, string schema)
        {
            string procedureName = rs.GetString("specific_name");
            return new SpInfo(catalog, rs.GetString("specific_schema", schema), procedureName, rs.GetString("routine_type"), null, null);
        }

        protected internal virtual SpParameterInfo GetSpParameterInfo(SafeResultSet rs, string catalog, string schema, string procedure)
        {
            string procedureName = rs.GetString("specific_name");
            string schemaName = rs.GetString("specific_schema", schema);
            string parameterName = rs.GetString("parameter_name");
            int dataType = GetTypeCode(rs.GetString("data_type"));
            // Uses the same size fallback chain and the same boolean size of 1 as GetColumnInfo.
            int columnSize = rs.GetInt("datetime_precision", rs.GetInt("numeric_precision", rs.GetInt("character_maximum_length", 2000)));
            if (dataType == 3)
            {
                columnSize = 1;
            }
            int paramType = GetParameterTypeByName(rs.GetString("parameter_mode"));
            int ordinal = rs.GetInt("ordinal_position");
            // Produces a name such as [Sales].[dbo].[GetOrders].[@id], with "@" placed before the
            // parameter name.
            string qualifiedName = string.Format("[{0}].[{1}].[{2}].[@{3}]", catalog, schemaName, procedureName, parameterName);
            return new SpParameterInfo(ordinal, qualifiedName, catalog, schemaName, procedureName, parameterName, paramType, dataType, columnSize,
                SchemaInfo2.AdjustForLength(dataType, columnSize), rs.GetInt("numeric_scale"), false, GetDataTypeName(dataType), null, null);
        }

        /// <summary>
        /// The default returns null, so UpdateLastResultSet runs no identity query after an INSERT.
        /// Override this to return SQL that reads the last identity value of the given column.
        /// </summary>
        protected internal virtual string GetIdentityValueSql(string identityColumn, string catalog, string schema, string table)
        {
            return null;
        }

        /// <summary>
        /// Builds and adds one stored-procedure parameter. The name comes from the query parameter,
        /// else from the metadata, else "p" plus the 1-based index. A query parameter without a
        /// name is given the chosen name, so it carries the name that was bound on the command.
        /// </summary>
        protected internal virtual DbParameter AddSPParam(DbCommand statement, QueryParameter p, SpParameterInfo paramMeta, int index)
        {
            Log(string.Format("Invoking createStatement. Name:{0}, Value:{1}", p.GetName(), p.GetValueAsString()), VERBOSITY_INFO);
            IDbDataParameter dbDataParameter = statement.CreateParameter();
            String name = p.GetName();
            if (StringUtil.IsNullOrEmpty(name) && paramMeta != null)
            {
                name = paramMeta.GetParameterName();
            }
            if (StringUtil.IsNullOrEmpty(name))
            {
                name = string.Format("p{0}", index);
            }
            if (StringUtil.IsNullOrEmpty(p.GetName()))
            {
                p.SetName(name);
            }
            // The parameter's type code is cast to DbType and mapped by the factory. The mapped
            // DbType, cast back to int, selects the coercion branch in GetParameterValue.
            DbType dbType = dbFactory.MapDbType((DbType)p.GetDataType());
            Object value = GetParameterValue(p, (int)dbType);
            // Directions 0 and 2 send a value, and direction 1 sends none. A null value becomes
            // DBNull.Value, which is how ADO.NET parameters carry SQL NULL.
            if (p.GetDirection() == 0 || p.GetDirection() == 2)
            {
                dbDataParameter.Value = value == null ? DBNull.Value : value;
            }
            // Direction 2 becomes InputOutput and direction 1 becomes Output. Direction 0 keeps
            // the ADO.NET default of Input.
            if (p.GetDirection() == 1 || p.GetDirection() == 2)
            {
                ((DbParameter)dbDataParameter).Direction = p.GetDirection() == 2 ? ParameterDirection.InputOutput : ParameterDirection.Output;
            }
            ((DbParameter)dbDataParameter).ParameterName = BuildParameterName(name);
            // The size is set only when metadata exists. A RETURN_VALUE parameter, or a call whose
            // procedure name could not be found, keeps the provider's default size.
            if (paramMeta != null)
            {
                ((DbParameter)dbDataParameter).Size = paramMeta.GetColumnSize();
            }
            ((DbParameter)dbDataParameter).DbType = dbType;
            // For the Access OLE DB dialect, DateTime parameters are switched to OleDbType.Date.
            // This runs after DbType is assigned, because assigning DbType on an OleDbParameter
            // also sets its OleDbType.
            if (((DbParameter)dbDataParameter).DbType == DbType.DateTime && dbFactory is AccessOleDbDialect)
            {
                (((DbParameter)dbDataParameter) as OleDbParameter).OleDbType = OleDbType.Date;
            }
            statement.Parameters.Add((DbParameter)dbDataParameter);
            return (DbParameter)dbDataParameter;
        }

        /// <summary>
        /// Stores the configuration source that Connect reads. The logger is taken from it, and
        /// passing null leaves the previous logger in place.
        /// </summary>
        public void SetConnection(IDataConnection connection)
        {
            this.dataConnection = connection;
            if (dataConnection != null)
            {
                logger = dataConnection.GetLogger();
            }
        }

        /// <summary>
        /// Returns at once when a connection object already exists, so calling it again is
        /// harmless. After Disconnect, or after a failed open, the field is null and Connect builds
        /// a new connection.
        /// </summary>
        public virtual void Connect()
        {
            if (connection != null)
            {
                return;
            }

            if (dataConnection == null)
            {
                throw Exception("IDataConnection must be set.");
            }
            // A proxy connection is swapped for a RealDbDataConnection whose connection string
            // comes from BuildConnectionString. All later property reads then go to the converted
            // connection.
            if (dataConnection is ApiServerConnectionBase)
            {
                dataConnection = ConvertProxyConnection((ApiServerConnectionBase)dataConnection);
            }
            // Falls back to 30 when the property is missing; Connect overwrites the field default
            // with this value.
            this.commandTimeout = StringUtil.ToInt(dataConnection.GetConnectionProperty("commandtimeout"), 30);

            // Each of "providername" and "connectionstring" falls back to its cache-prefixed
            // property when empty.
            var providerName = dataConnection.GetConnectionProperty("providername");
            if (StringUtil.IsNullOrEmpty(providerName))
            {
                providerName = dataConnection.GetConnectionProperty("cacheprovider");
            }

            var connectionString = dataConnection.GetConnectionProperty("connectionstring");
            if (StringUtil.IsNullOrEmpty(connectionString))
            {
                connectionString = dataConnection.GetConnectionProperty("cacheconnection");
            }
            this.dbFactory = GetDbFactory(providerName, connectionString, null);
            // A non-empty AltQueryProcessor setting is split on ';' and passed to the factory
            // before the connection is created.
            string altQueryProcessor = ConfigReader.Instance.GetConfigAsString(DbOptions.AltQueryProcessor);
            if (altQueryProcessor.Length > 0)
            {
                var processorClassNames = StringUtil.ToStringArray(altQueryProcessor, true, ';');
                dbFactory.SetProviderSettings(processorClassNames);
            }
            connection = dbFactory.CreateConnection2(connectionString);
            // Only a Closed connection is opened. A provider that returns an already open
            // connection skips this step.
            if (connection.State == ConnectionState.Closed)
            {
                try
                {
                    connection.Open();
                }
                catch (Exception e)
                {
                    // After a failed open, the connection is disposed and nulled, so
                    // CheckConnection reports "not opened" and a later Connect starts over. The
                    // original exception is replaced by a MIRORELException that keeps only its
                    // message.
                    connection.Dispose();
                    connection = null;
                    throw new MIRORELException("EnsureConnection", string.Format("Connection open failed: {0}", e.Message));
                }
            }
            try
            {
                // Reads the product name and version for a log line. Any failure, including a
                // provider without this collection, is swallowed so it cannot fail Connect.
                var schemaTable = connection.GetSchema("DataSourceInformation");
                if (logger != null)
                {
                    logger.Log(VERBOSITY_INFO, "", "RealDB Connected. Driver Name: '{0}', Driver Version: '{1}'",
                        new string[] { schemaTable.Rows[0]["DataSourceProductName"] + "", schemaTable.Rows[0]["DataSourceProductVersion"] + "" });
                }
            }
            catch
            {
                // ignore
            }

            // These three steps run last because GetRebuildOptions needs dbFactory and the
            // converted dataConnection to be set. BuildNativeSQL and BuildTableName then rely on
            // rebuildOptions.
            this.autoCommit = true;
            this.realDbModifier = GetRealDbModifier();
            this.rebuildOptions = GetRebuildOptions();
        }
        /// <summary>
        /// An open transaction is committed when autoCommit is true and rolled back otherwise. The
        /// finally block nulls the connection even if Close throws, so Connect can reopen it.
        /// </summary>
        public void Disconnect()
        {
            if (transaction != null)
            {
                if (autoCommit)
                {
                    transaction.Commit();
                }
                else
                {
                    transaction.Rollback();
                }
                transaction = null;
            }
            try
            {
                if (connection != null && connection.State != ConnectionState.Closed)
                {
                    connection.Close();
                }
            }
            finally
            {
                connection = null;
            }
        }

        /// <summary>
        /// Connect must have run, but a CheckConnection failure is also caught and rethrown as the
        /// localized test error. If the concrete connection type has a public method named
        /// TestConnection, it is invoked by reflection. Reflection wraps that method's exception in
        /// TargetInvocationException, so the inner exception is unwrapped before it is logged and
        /// rethrown.
        /// </summary>
        public void TestConnection()
        {
            Exception ex = null;
            try
            {
                CheckConnection();
                Log("Invoking testConnection", VERBOSITY_INFO);
                MethodInfo methodTestConnection = connection.GetType().GetMethod("TestConnection");
                if (methodTestConnection != null)
                {
                    methodTestConnection.Invoke(connection, new object[0]);
                }

                Log("Success testConnection. ", VERBOSITY_INFO);
            }
            catch (Exception ex1)
            {

                if (ex1 is System.Reflection.TargetInvocationException)
                {
                    ex = ((System.Reflection.TargetInvocationException)ex1).InnerException;
                }
                else
                {
                    ex = ex1;
                }
            }
            finally
            {
                if (ex != null)
                {
                    Log("Error testConnection. ERROR:" + StringUtil.GetMessage(ex), VERBOSITY_INFO);
                    throw new LocalizedException("Test Connection: " + StringUtil.GetMessage(ex));
                }
            }
        }
        /// <summary>
        /// The default returns null, not an empty array. Subclasses that can list catalogs override
        /// this, and GetCatalogsFromResultSet is available to turn rows into names.
        /// </summary>
        public virtual string[] GetCatalogs()
        {
            return null;
        }

        public virtual SchemaInfo[] GetSchemas(string catalog)
        {
            return null;
        }

        /// <summary>
        /// Only catalog and schema narrow the listing. The table argument is not passed on, so
        /// every base table in the schema is returned.
        /// </summary>
        public TableInfo[] GetTables(string catalog, string schema, string table)
        {
            CheckConnection();
            Log(String.Format("Invoking getTables({0}, {1})", catalog, schema), VERBOSITY_INFO);
            object obj = GetTables(catalog, schema, true);
            return (TableInfo[])obj;
        }

        /// <summary>
        /// Uses the same path as GetTables with isTableOnly false, which selects the "VIEW" table
        /// type. The view argument is not used.
        /// </summary>
        public TableInfo[] GetViews(string catalog, string schema, string view)
        {
            CheckConnection();
            Log(String.Format("Invoking getViews({0}, {1})", catalog, schema), VERBOSITY_INFO);
            object obj = GetTables(catalog, schema, false);
            return (TableInfo[])obj;
        }

        /// <summary>
        /// Primary keys are read first so that each ColumnInfo can be flagged. The default
        /// GetPrimaryKeys returns an empty list, so no column is flagged unless a subclass
        /// overrides it.
        /// </summary>
        public virtual ColumnInfo[] GetColumns(string catalog, string schema, string table)
        {
            CheckConnection();

            Log(String.Format("Invoking getColumns({0}, {1}, {2})", catalog, schema, table), VERBOSITY_INFO);

            object obj1 = GetPrimaryKeys(catalog, schema, table);

            object obj2 = new SafeResultSet(connection.GetSchema("Columns", new String[] { catalog, schema, table }));
            Array result = GetColumnInfosFromResultSet((SafeResultSet)obj2, (TypedList<string>)obj1, catalog, schema, table);
            return (ColumnInfo[])result;

        }

        /// <summary>
        /// Always throws here; dialects that support index listing override it.
        /// </summary>
        public virtual IndexInfo[] GetIndexes(string catalog, string schema, string table)
        {
            throw new BridgeException("Get_indexes is not supported.");
        }

        /// <summary>
        /// Restricts the Procedures collection by catalog and schema only. The procedure argument
        /// is not passed as a restriction.
        /// </summary>
        public virtual SpInfo[] GetProcedures(string catalog, string schema, string procedure)
        {
            CheckConnection();
            Log(String.Format("Invoking getProcedures({0}, {1})", catalog, schema), VERBOSITY_INFO);
            object obj1 = new SafeResultSet(connection.GetSchema("Procedures", new string[] { catalog, schema }));
            Array result = GetSpInfosFromResultSet((SafeResultSet)obj1, catalog, schema);
            return (SpInfo[])result;
        }

        /// <summary>
        /// ConvertToResultQueryParameters and GetSpParameterInfos call this to learn a procedure's
        /// parameters, so overriding it changes stored-procedure binding too.
        /// </summary>
        public virtual SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
        {
            CheckConnection();
            Log(String.Format("Invoking getProcedureParameters({0}, {1}, {2})", catalog, schema, procedure), VERBOSITY_INFO);
            object obj1 = new SafeResultSet(connection.GetSchema("ProcedureParameters", new string[] { catalog, schema, procedure }));
            object obj2 = GetSpParameterInfosFromResultSet((SafeResultSet)obj1, catalog, schema, procedure);
            return (SpParameterInfo[])obj2;
        }

        public virtual IResultSet ExecuteQuery(SQLQuery sqlQuery, QueryParameterCollection commandParameters, int behavior)
        {
            CheckConnection();
            object obj = null;
            // An empty query text is rejected before any command is created.
            if (StringUtil.IsNullOrEmpty(sqlQuery.GetQuery().GetOriginal()))
            {
                throw RealDbExceptions.Exception(GetName(), "The query string is empty.");
            }

            // With passthrough on, the original text is sent unchanged and command-type-4
            // parameters are not rebuilt. Otherwise the text is rewritten, and for command type 4
            // the caller's parameters are replaced by a list built from the procedure's metadata.
            if (StringUtil.ToBoolean(dataConnection.GetConnectionProperty(ConnectionOptions4.QueryPassthroughSetting), false))
            {
                obj = sqlQuery.GetQuery().GetOriginal();
            }
            else
            {
                obj = ResolveSQLText(sqlQuery);
                if (sqlQuery.GetCommandType() == 4)
                {
                    commandParameters = ConvertToResultQueryParameters((string)obj, commandParameters);
                }
            }
            // The dbCommand field is overwritten on every call, including the nested calls made by
            // UpdateLastResultSet.
            dbCommand = connection.CreateCommand();
            dbCommand.CommandText = (string)obj;
            // Only command type 4 becomes CommandType.StoredProcedure. Text parsed as a
            // stored-procedure call keeps CommandType.Text but still takes the stored-procedure
            // binding and result-set path.
            if (sqlQuery.GetCommandType() == 4)
            {
                dbCommand.CommandType = CommandType.StoredProcedure;
            }
            // ADO.NET requires a command on a connection with a pending transaction to carry that
            // transaction.
            if (transaction != null)
            {
                dbCommand.Transaction = transaction;
            }
            ApplyStatementTimeout(dbCommand, commandTimeout);
            if (commandParameters != null && commandParameters.Size() > 0)
            {
                if (sqlQuery.GetCommandType() == 4 || sqlQuery.GetQuery().IsStoredProcedure())
                {
                    FillSPQueryParameters(dbCommand, sqlQuery, commandParameters);
                }
                else
                {
                    FillQueryParameters(dbCommand, commandParameters);
                }
            }
            // Stored-procedure calls return here without being executed. The prepared command and
            // its parameters go to RealDbSPResultSet.
            if (sqlQuery.GetCommandType() == 4 || sqlQuery.GetQuery().IsStoredProcedure())
            {
                return new RealDbSPResultSet(dbCommand, commandParameters, this);
            }
            // A statement the parser did not produce (GetStatement is null) counts as an update,
            // as do the listed DML and DDL types. These run with ExecuteNonQuery, and every other
            // statement type, such as a SELECT, runs through a reader.
            bool isExecuteUpdateQuery = sqlQuery.GetQuery().GetStatement() == null
                     || sqlQuery.GetQuery().GetStatementType() == EvdeFen.Sql.StatementType.INSERT
                     || sqlQuery.GetQuery().GetStatementType() == EvdeFen.Sql.StatementType.UPDATE
                     || sqlQuery.GetQuery().GetStatementType() == EvdeFen.Sql.StatementType.UPSERT
                     || sqlQuery.GetQuery().GetStatementType() == EvdeFen.Sql.StatementType.DELETE
                     || sqlQuery.GetQuery().GetStatementType() == EvdeFen.Sql.StatementType.CREATE
                     || sqlQuery.GetQuery().GetStatementType() == EvdeFen.Sql.StatementType.ALTERTABLE
                     || sqlQuery.GetQuery().GetStatementType() == EvdeFen.Sql.StatementType.DROP
                     || sqlQuery.GetQuery().GetStatementType() == EvdeFen.Sql.StatementType.REPLICATE
                     || sqlQuery.GetQuery().GetStatementType() == EvdeFen.Sql.StatementType.CACHE
                     || sqlQuery.GetQuery().GetStatementType() == EvdeFen.Sql.StatementType.CHECKCACHE;
            if (isExecuteUpdateQuery)
            {
                var rowsEffected = 0;
                try
                {
                    // A failure is logged at ERROR with the SQL text and then rethrown to the
                    // caller.
                    rowsEffected = dbCommand.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    Log(string.Format("Failed to execute {0}, {1}.", obj, StringUtil.GetMessage(e)), VERBOSITY_ERROR);
                    throw e;
                }
                IResultSet updatedResultSet = null;
                // The follow-up result set is built only for a parsed statement in auto-commit
                // mode with no open transaction. If UpdateLastResultSet returns null, the caller
                // gets the affected-row count instead. For example, an INSERT into a table with an
                // identity column returns the identity query's result only when
                // GetIdentityValueSql yields SQL.
                if (sqlQuery.GetQuery().GetStatement() != null && autoCommit && transaction == null)
                {
                    updatedResultSet = UpdateLastResultSet(sqlQuery, commandParameters);
                }
                Log(string.Format("Succeed to execute {0}, RowsAffected: {1}.", obj, rowsEffected), VERBOSITY_INFO);
                return updatedResultSet == null ? new RealDbUpdateResultSet(rowsEffected) : updatedResultSet;
            }
            else
            {
                // The integer behavior is cast straight to CommandBehavior, so 0 means
                // CommandBehavior.Default. A null reader is reported as an update result with -1
                // rows.
                var reader = dbCommand.ExecuteReader((CommandBehavior)behavior);
                if (reader == null)
                {
                    return new RealDbUpdateResultSet(-1);
                }
                Log(string.Format("Succeed to execute {0}.", obj), VERBOSITY_INFO);
                return new RealDbSingleResultSet(reader, sqlQuery.GetQuery().GetStatement(), -1, this);
            }
        }

        /// <summary>
        /// The default does not prepare anything and returns null.
        /// </summary>
        public IResultSet PrepareQuery(SQLQuery sqlQuery)
        {
            return null;
        }

        /// <summary>
        /// The bulk transfer object is created on the first Write and reused by every later call.
        /// </summary>
        public virtual RunStatus Write(IResultSet srcResultSet, SqlTable destTable, SyncOptions options)
        {
            if (bulkTransfer == null)
            {
                bulkTransfer = CreateBulkTransfer();
            }
            var result = bulkTransfer.Write(srcResultSet, destTable, options);
            return result;
        }
        /// <summary>
        /// Reports false while a transaction is open, even if the flag is true, because
        /// BeginTransaction does not change the flag.
        /// </summary>
        public bool GetAutoCommit()
        {
            bool result = (autoCommit == true && transaction == null);
            return result;
        }

        /// <summary>
        /// The flag decides whether Disconnect commits or rolls back an open transaction, and
        /// whether ExecuteQuery builds a follow-up result set.
        /// </summary>
        public void SetAutoCommit(bool commitOption)
        {
            CheckConnection();
            this.autoCommit = commitOption;
        }

        public void BeginTransaction()
        {
            CheckConnection();
            Log("Invoking beginTransaction. SQL: ", VERBOSITY_INFO);
            // The stored level starts at -1, which is IsolationLevel.Unspecified, so by default
            // the provider picks the level.
            this.transaction = connection.BeginTransaction((IsolationLevel)isolationLevel);
        }
        public void CommitTransaction()
        {
            CheckConnection();
            Log("Invoking commitTransaction. ", VERBOSITY_INFO);
            if (transaction != null)
            {
                // The field is cleared after commit, so later commands run without a transaction
                // and GetAutoCommit can return true again.
                transaction.Commit();
                this.transaction = null;
            }
        }
        public void RollbackTransaction()
        {
            CheckConnection();
            Log("Invoking rollbackTransaction. ", VERBOSITY_INFO);
            if (transaction != null)
            {
                // Clears the field after rollback for the same reason as commit. With no open
                // transaction, both calls only log.
                transaction.Rollback();
                this.transaction = null;
            }
        }
        public int GetIsolationLevel()
        {
            CheckConnection();
            // Returns the open transaction's actual level, otherwise the stored level, which is -1
            // until SetIsolationLevel is called.
            var result = transaction != null ? (int)transaction.IsolationLevel : isolationLevel;
            return result;
        }
        public void SetIsolationLevel(int level)
        {
            CheckConnection();
            // Affects only transactions started later; an open transaction keeps its level.
            this.isolationLevel = level;
        }
        public void Reset() { }

        public virtual DbOption GetDbOption()
        {
            // Built once and cached. DDL and DML capabilities are left null here.
            if (dbOption == null)
            {
                DbOptionBuilder dbOptionBuilder = new DbOptionBuilder();
                this.dbOption = new DbOption(dbOptionBuilder);
                dbOption.DDLCapabilities = null;
                dbOption.DMLCapabilities = null;
            }
            return dbOption;
        }
        public void SetParent(IDataNode parent) { }

        public IDataNode GetParent()
        {
            return null;
        }
        public IDataAccess GetNext() 
        {
            return null;
        }

        public void CheckConnection()
        {
            // Checks only that the connection object exists, not its State.
            if (connection == null)
            {
                throw RealDbExceptions.Exception(this.GetName(), "The '{0}' connection is not opened", GetName());
            }
        }

        /// <summary>
        /// The default returns an empty list. GetPrimaryKeysFromResultSet is the row helper for
        /// overrides.
        /// </summary>
        public virtual TypedList<string> GetPrimaryKeys(string catalog, string schema, string table)
        {
            return new TypedList<string>();
        }

        public DbConnection GetDbConnection()
        {
            return connection;
        }
        public ConnectionProvider GetDbFactory()
        {
            return dbFactory;
        }
        /// <summary>
        /// This and the three methods below always throw here. Dialects that support merge,
        /// temporary tables or upsert override them.
        /// </summary>
        public virtual void MergeTableRows(SqlTable source, SqlTable destination)
        {
            throw new BridgeException(RealDbExceptions.LocalizedMessage("The merge operation is not supported in {0} data base.", new object[] { GetName() }));
        }
        public virtual SqlTable CreateTemporaryTable(SqlTable orgTable, SqlTable tempTable, bool forceNew)
        {
            throw new BridgeException(RealDbExceptions.LocalizedMessage("The create temp table operation is not supported in {0} data base.", new object[] { GetName() }));
        }
        public virtual DbCommand PrepareUpsertStatement(SqlTable table, ColumnInfo[] tableSchema, out System.Data.DataTable dataTable)
        {
            throw new BridgeException(RealDbExceptions.LocalizedMessage("'{0}' operation is not supported in '{1}' database.", new object[] { "Prepare Upsert Statement", GetName() }));
        }
        public virtual void SetUpsertStatementParameters(System.Data.DataTable table, ColumnInfo[] tableSchema, object[] row)
        {
            throw new BridgeException(RealDbExceptions.LocalizedMessage("'{0}' operation is not supported in '{1}' database.", new object[] { "Set Upsert Statement Parameters", GetName() }));
        }
        /// <summary>
        /// Parses the statement, lets realDbModifier rewrite it, rebuilds the text with LIMIT and
        /// OFFSET enabled, reparses it, and lets the factory produce dialect text. The options are
        /// cloned first so the shared rebuildOptions is not changed. Connect must have run, because
        /// rebuildOptions and dbFactory are null before then.
        /// </summary>
        public virtual String BuildNativeSQL(SqlStatement statement)
        {
            var sqlParser = new SqlParser(statement);
            if (realDbModifier != null)
            {
                realDbModifier.Modify(sqlParser);
            }
            var sqlBuilder = SqlBuilder.CreateBuilder();
            var dbRebuildOption = rebuildOptions.Clone();
            dbRebuildOption.SetUseLimit(true);
            dbRebuildOption.SetUseOffset(true);
            sqlBuilder.SetBuildOptions(dbRebuildOption);
            sqlBuilder.SetStatement(sqlParser.GetStatement());
            var sqlQuery = sqlBuilder.Build();
            return dbFactory.BuildStatement(SqlParser.Parse(sqlQuery));
        }

        /// <summary>
        /// Runs a text query in the current transaction with the usual timeout. Parameters bind the
        /// same way as in ExecuteQuery, and null or empty parameters are skipped. The reader stays
        /// open inside the returned SafeResultSet.
        /// </summary>
        protected internal SafeResultSet ExecuteSimpleQuery(string sql, QueryParameterCollection commandParameters)
        {
            var cmd = connection.CreateCommand();
            cmd.CommandText = sql;
            if (transaction != null)
            {
                cmd.Transaction = transaction;
            }
            ApplyStatementTimeout(cmd, commandTimeout);
            FillQueryParameters(cmd, commandParameters);
            var reader = cmd.ExecuteReader();
            return new SafeResultSet(reader);

        }
        protected internal virtual TableInfo[] GetTables(string catalog, string schema, bool isTableOnly)
        {
            // The four restrictions are catalog, schema, no name filter, and the table type "BASE
            // TABLE" or "VIEW".
            object obj1 = new SafeResultSet(connection.GetSchema("Tables", new string[] { catalog, schema, null, (isTableOnly ? "BASE TABLE" : "VIEW") }));
            return GetTableInfosFromResultSet((SafeResultSet)obj1, catalog, schema, isTableOnly);
        }
        /// <summary>
        /// The default returns the raw reader value and ignores dataType. Subclasses override this
        /// to convert by type code.
        /// </summary>
        protected internal virtual object GetValueWithType(IDataReader reader, int columnIndex, int dataType)
        {
            object value = reader.GetValue(columnIndex);

            object result = value;
            return result;
        }
        /// <summary>
        /// Starts from the factory's options and sets the identifier-case flags from the
        /// StoresLowerCaseIdentifiers and StoresUpperCaseIdentifiers properties. Each flag is false
        /// when its property is missing.
        /// </summary>
        protected internal virtual RebuildOptions GetRebuildOptions()
        {
            var dbRebuildOptions = dbFactory.GetRebuildOptions();
            dbRebuildOptions.SetStoresLowercaseIdentifiers(StringUtil.ToBoolean(GetConnectionProperty("StoresLowerCaseIdentifiers"), false));
            dbRebuildOptions.SetStoresUpperCaseIdentifiers(StringUtil.ToBoolean(GetConnectionProperty("StoresUpperCaseIdentifiers"), false));
            RebuildOptions rebuildOptions = dbRebuildOptions;
            return rebuildOptions;
        }
        /// <summary>
        /// The default is the identity. Both FillQueryParameters and AddSPParam pass every bound
        /// name through it, so an override changes all parameter names on commands.
        /// </summary>
        protected internal virtual string BuildParameterName(string parameterName)
        {
            return parameterName;
        }
        protected internal string ResolveSQLText(SQLQuery query)
        {
            Object sqlStatement = null;
            SqlParser parsedSql = query.GetQuery();
            Log("Invoking resolveSQLText. SQL: " + parsedSql.GetOriginal(), VERBOSITY_INFO);
            // For command type 4, the text is treated as a procedure name rather than SQL. It is
            // split into parts and rebuilt as a table name so that quoting follows rebuildOptions.
            if (query.GetCommandType() == 4)
            {
                if (StringUtil.IsNullOrEmpty((string)sqlStatement))
                {
                    sqlStatement = parsedSql.GetOriginal();
                }

                string[] names = IntParser.SplitName(new SqlTokenizer((string)sqlStatement));
                SqlTable table;
                // Three parts map to catalog, schema and name, two parts to schema and name, and
                // one part to the name alone. For example, "dbo.GetOrders" becomes SqlTable(null,
                // "dbo", "GetOrders", "GetOrders").
                if (names.Length == 3)
                {
                    table = new SqlTable(names[0], names[1], names[2]);
                }
                else if (names.Length == 2)
                {
                    table = new SqlTable(null, names[0], names[1], names[1]);
                }
                else
                {
                    table = new SqlTable(null, null, names[0], names[0]);
                }
                sqlStatement = BuildTableName(table);
            }
            else
            {
                // Only text that parsed into a statement is rebuilt through BuildNativeSQL. Text
                // that failed to parse, or produced no statement, is sent as written.
                if (parsedSql.GetFailedParseException() == null)
                {
                    if (parsedSql.GetStatement() != null)
                    {
                        sqlStatement = BuildNativeSQL(parsedSql.GetStatement());
                    }
                    else
                    {
                        sqlStatement = parsedSql.GetOriginal();
                    }
                }
                else
                {
                    sqlStatement = parsedSql.GetOriginal();
                }
            }
            Log("Success build query string. SQL:" + sqlStatement, VERBOSITY_INFO);
            return (string)sqlStatement;
        }

        /// <summary>
        /// Returns null when no IDataConnection has been set, so callers need not check for one.
        /// </summary>
        protected internal string GetConnectionProperty(string propertyName)
        {
            return dataConnection == null ? null : dataConnection.GetConnectionProperty(propertyName);
        }
        /// <summary>
        /// Skips empty and repeated catalog names, keeping first-seen order, and closes the result
        /// set. A null result set gives an empty array.
        /// </summary>
        protected internal string[] GetCatalogsFromResultSet(SafeResultSet resultSet)
        {
            TypedList<string> catalogs = new TypedList<string>();

            if (resultSet != null)
            {
                while (resultSet.Next())
                {
                    var catalog = this.GetCatalogNameFromResultSet(resultSet);
                    if (!StringUtil.IsNullOrEmpty(catalog) && !catalogs.Contains(catalog))
                    {
                        Log(string.Format("CatalogInfo Catalog:{0}", catalog), VERBOSITY_INFO);
                        catalogs.Add(catalog);
                    }
                }
                resultSet.Close();
            }
            Log("Success getCatalogs. CatalogCount:" + catalogs.GetCount(), VERBOSITY_INFO);
            return catalogs.ToArrayOf(typeof(string));
        }

        protected internal SchemaInfo[] GetSchemaInfosFromResultSet(SafeResultSet resultSet, string catalog)
        {
            TypedList<SchemaInfo> schemas = new TypedList<SchemaInfo>();

            if (resultSet != null)
            {
                while (resultSet.Next())
                {
                    // A null from GetSchemaInfo, meaning the row belongs to another catalog, fails
                    // the type test and is skipped.
                    object schema = this.GetSchemaInfo(resultSet, catalog);
                    if (schema is SchemaInfo)
                    {
                        bool repeated = false;
                        // Removes duplicates by the (catalog, schema) pair with a linear scan.
                        // Only repeats are logged, and the first occurrence is the one kept.
                        for (int i = 0; i < schemas.GetCount(); i++)
                        {
                            var schemaInfo = schemas.Get(i);
                            if (StringUtil.IsEqual(((SchemaInfo)schema).GetCatalogName(), schemaInfo.GetCatalogName())
                                && StringUtil.IsEqual(((SchemaInfo)schema).GetSchemaName(), schemaInfo.GetSchemaName()))
                            {
                                Log(string.Format("SchemaInfo Catalog:{0}, Schema:{1}", ((SchemaInfo)schema).GetCatalogName(), ((SchemaInfo)schema).GetSchemaName()), VERBOSITY_INFO);
                                repeated = true;
                            }
                        }
                        if (!repeated)
                        {
                            schemas.Add((SchemaInfo)schema);
                        }
                    }
                }
                resultSet.Close();
            }
            Log("Success getSchemas. SchemaCount:" + schemas.GetCount(), VERBOSITY_INFO);
            return schemas.ToArrayOf(typeof(SchemaInfo));
        }

        /// <summary>
        /// Reads each row's catalog and schema and passes them to GetTableInfo, skipping null
        /// results. The result set is closed after the last row.
        /// </summary>
        protected internal TableInfo[] GetTableInfosFromResultSet(SafeResultSet resultSet, string catalog, string schema, bool isTableOnly)
        {
            Log("Invoking getTables(" + catalog + ", " + schema + ", " + isTableOnly + ")", VERBOSITY_INFO);
            TypedList<TableInfo> tables = new TypedList<TableInfo>();
            if (resultSet != null)
            {
                while (resultSet.Next())
                {
                    object catalogName = this.GetCatalogNameFromResultSet(resultSet);
                    object schemaName = this.GetSchemaNameFromResultSet(resultSet);

                    var tableName = GetTableInfo(resultSet, (string)catalogName, (string)schemaName, isTableOnly);
                    if (tableName != null)
                    {
                        Log(string.Format("TableInfo Catalog:{0}, Schema:{1}, Name:{2}", tableName.GetCatalogName(), tableName.GetSchemaName(), tableName.GetTableName()), VERBOSITY_INFO);
                        tables.Add(tableName);
                    }
                }
                resultSet.Close();
            }
            Log("Success getTables. tableCount:" + tables.GetCount(), VERBOSITY_INFO);
            return tables.ToArrayOf(typeof(TableInfo));
        }

        protected internal ColumnInfo[] GetColumnInfosFromResultSet(SafeResultSet resultSet, TypedList<string> pKeys, string catalog, string schema, string table)
        {
            TypedList<ColumnInfo> columns = new TypedList<ColumnInfo>();
            if (resultSet != null)
            {
                while (resultSet.Next())
                {
                    object catalogName = this.GetCatalogNameFromResultSet(resultSet);
                    object schemaName = this.GetSchemaNameFromResultSet(resultSet);

                    // Catalog and schema come from the row, but the table name is always the
                    // argument.
                    object column = GetColumnInfo(resultSet, pKeys, (string)catalogName, (string)schemaName, table);
                    if (column is ColumnInfo)
                    {
                        Log(string.Format("ColumnInfo Name:{0}, Type:{1}, TypeCode:{2}", ((ColumnInfo)column).GetColumnName(), ((ColumnInfo)column).GetDataTypeName(), ((ColumnInfo)column).GetDataType()), VERBOSITY_INFO);
                        columns.Add((ColumnInfo)column);
                    }
                }
                resultSet.Close();
            }
            Log("Success getColumns. columnCount:" + columns.GetCount(), VERBOSITY_INFO);
            return columns.ToArrayOf(typeof(ColumnInfo));
        }

        protected internal SpInfo[] GetSpInfosFromResultSet(SafeResultSet resultSet, string catalog, string schema)
        {
            TypedList<SpInfo> procedures = new TypedList<SpInfo>();
            if (resultSet != null)
            {
                while (resultSet.Next())
                {
                    // Overwrites the catalog parameter on every row, so each SpInfo carries its
                    // own row's catalog rather than the caller's.
                    catalog = this.GetProcedureCatalogNameFromResultSet(resultSet);
                    var procedureName = this.GetSpInfo(resultSet, catalog, schema);
                    if (procedureName is SpInfo)
                    {
                        Log(string.Format("SpInfo Catalog:{0}, Schema:{1}, Name:{2}", procedureName.GetCatalogName(), procedureName.GetSchemaName(), procedureName.GetProcedureName()), VERBOSITY_INFO);
                        procedures.Add(procedureName);
                    }
                }
                resultSet.Close();
            }
            Log("Success getProcedures. Count:" + procedures.GetCount(), VERBOSITY_INFO);
            return procedures.ToArrayOf(typeof(SpInfo));
        }

        protected internal SpParameterInfo[] GetSpParameterInfosFromResultSet(SafeResultSet resultSet, string catalog, string schema, string procedure)
        {
            TypedList<SpParameterInfo> parameters = new TypedList<SpParameterInfo>();
            if (resultSet != null)
            {
                while (resultSet.Next())
                {
                    // As in GetSpInfosFromResultSet, each row's own catalog replaces the argument.
                    catalog = this.GetProcedureCatalogNameFromResultSet(resultSet);
                    var parameter = this.GetSpParameterInfo(resultSet, catalog, schema, procedure);
                    if (parameter is SpParameterInfo)
                    {
                        Log(string.Format("SpParameterInfo SpName:{0}, Name:{1}, TypeName:{2}, TypeCode:{3}", parameter.GetProcedureName(),
                            parameter.GetParameterName(), parameter.GetDataTypeName(), parameter.GetDataType()), VERBOSITY_INFO);
                        parameters.Add(parameter);
                    }
                }
                resultSet.Close();
            }
            Log("Success getProcedureParameters. Count:" + parameters.GetCount(), VERBOSITY_INFO);
            return parameters.ToArrayOf(typeof(SpParameterInfo));
        }

        /// <summary>
        /// Keeps every non-empty key name in row order. Repeated names are not removed.
        /// </summary>
        protected internal TypedList<string> GetPrimaryKeysFromResultSet(SafeResultSet resultSet, string catalog, string schema, string table)
        {
            TypedList<string> pkeys = new TypedList<string>();
            if (resultSet != null)
            {
                while (resultSet.Next())
                {
                    var pkey = this.GetPrimaryKey(resultSet, catalog, schema, table);
                    if (!StringUtil.IsNullOrEmpty(pkey))
                    {
                        Log("PrimaryKey: " + pkey, VERBOSITY_INFO);
                        pkeys.Add(pkey);
                    }
                }
                resultSet.Close();
            }
            Log("Success getPrimaryKeys. Count:" + pkeys.GetCount(), VERBOSITY_INFO);
            return pkeys;
        }

        /// <summary>
        /// Uses the same mapping as GetParameterTypeByName, but this version cannot be overridden.
        /// </summary>
        protected internal int ConvertToSpParameterType(string typeStr)
        {
            if (StringUtil.AreEqual("IN", typeStr))
            {
                return 1;
            }
            else if (StringUtil.AreEqual("OUT", typeStr))
            {
                return 4;
            }
            else if (StringUtil.AreEqual("INOUT", typeStr) || StringUtil.AreEqual("IN/OUT", typeStr))
            {
                return 2;
            }
            return 0;
        }
        /// <summary>
        /// Merge needs two things: the factory must produce index statement text for dummy
        /// arguments, and the server version must be at least the version string from
        /// GetIdentityQuery. Major numbers are compared first and minor numbers only on a tie. For
        /// example, server "15.0.2000" against "13.1" gives true, while "13.0" against "13.1" gives
        /// false. Any exception, such as a version with no minor part, gives false.
        /// </summary>
        protected internal bool IsSupportMerge()
        {
            var testedPair = dbFactory.BuildIndexStatement("dummy", "dummy", new TypedList<string>(), new int[0]);
            if (StringUtil.IsNullOrEmpty(testedPair))
            {
                return false;
            }
            try
            {
                var product = dbFactory.GetIdentityQuery();
                if (product == null)
                {
                    return false;
                }
                string connectedProduct = null;
                connectedProduct = connection.ServerVersion;

                var connectedVersions = StringUtil.Split(connectedProduct, true, ".");
                var productVersions = StringUtil.Split(product, true, ".");
                var connectedVersion = StringUtil.ToInt(connectedVersions[0], 0);
                var productVersion = StringUtil.ToInt(productVersions[0], 0);
                if (connectedVersion > productVersion)
                {
                    return true;
                }
                else if (connectedVersion == productVersion)
                {
                    if (StringUtil.ToInt(connectedVersions[1], 0) >= StringUtil.ToInt(productVersions[1], 0))
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Uses the shared rebuildOptions directly, since building a table name does not change the
        /// options.
        /// </summary>
        protected internal string BuildTableName(SqlTable table)
        {
            var sqlBuilder = SqlBuilder.CreateBuilder();
            sqlBuilder.SetBuildOptions(rebuildOptions);
            return sqlBuilder.BuildTable(table);
        }

        protected internal string QuoteColumnName(string columnName)
        {
            return rebuildOptions.QuoteIdentifierWithDot(columnName);
        }
        /// <summary>
        /// The default bulk transfer gets this instance and the current logger.
        /// </summary>
        protected internal virtual IBulkTransfer CreateBulkTransfer()
        {
            return new CommandTimeoutSetter(this, logger);
        }
        private void FillQueryParameters(DbCommand statement, QueryParameterCollection parameters)
        {
            if (parameters == null || parameters.Size() <= 0)
            {
                return;
            }
            // If the concrete command type has a public BindByName property, it is set to true so
            // parameters match by name rather than by position.
            var property = statement.GetType().GetProperty("BindByName", BindingFlags.Instance | BindingFlags.Public);
            if (property != null)
            {
                property.SetValue(statement, true, new object[0]);
            }
            {
                var count = 0;
                for (var i = 0; i < parameters.Size(); i++)
                {
                    var p = parameters.Get(i);
                    count++;
                    Log(string.Format("Invoking fillQueryParams. Name:{0}, Value:{1}", p.GetName(), p.GetValueAsString()), VERBOSITY_INFO);
                    var dbDataParameter = statement.CreateParameter();
                    var dbType = dbFactory.MapDbType((DbType)p.GetDataType());
                    // The parameter's own type code, not the mapped DbType, selects the coercion
                    // branch here. Only direction 0 receives a value; other parameters are added
                    // without one.
                    var value = GetParameterValue(p, p.GetDataType());
                    if (p.GetDirection() == 0)
                    {
                        dbDataParameter.Value = value == null ? DBNull.Value : value;
                    }

                    var parameterName = p.GetName();
                    if (StringUtil.IsNullOrEmpty(parameterName))
                    {
                        // Unnamed parameters become p1, p2 and so on, counting from 1 in
                        // collection order.
                        parameterName = "p" + count;
                    }
                    dbDataParameter.ParameterName = BuildParameterName(parameterName);
                    dbDataParameter.DbType = dbType;
                    if (dbDataParameter.DbType == DbType.DateTime && dbFactory is AccessOleDbDialect)
                    {
                        ((OleDbParameter)dbDataParameter).OleDbType = OleDbType.Date;
                    }
                    statement.Parameters.Add(dbDataParameter);
                }
            }
        }
        private void FillSPQueryParameters(DbCommand statement, SQLQuery sqlQuery, QueryParameterCollection parameters)
        {
            if (parameters == null || parameters.Size() <= 0)
            {
                return;
            }
            var property = statement.GetType().GetProperty("BindByName", BindingFlags.Instance | BindingFlags.Public);
            if (property != null)
            {
                property.SetValue(statement, true, new object[0]);
            }
            var count = 0;
            // The metadata array is indexed by the position in the incoming collection. When no
            // procedure name can be found, it holds only nulls.
            var procedureParameters = GetSpParameterInfos(sqlQuery, parameters);

            // the return value parameter is added first
            for (var i = 0; i < parameters.Size(); i++)
            {
                var p = parameters.Get(i);
                if (string.Equals("RETURN_VALUE", p.GetName()) && p.GetDirection() == 1)
                {
                    // The count carries across both loops, so generated names stay unique.
                    count++;
                    var dbDataParameter = AddSPParam(statement, p, null, count);
                    // AddSPParam set Output for direction 1; this replaces it with ReturnValue.
                    dbDataParameter.Direction = ParameterDirection.ReturnValue;
                }
            }
            for (var i = 0; i < parameters.Size(); i++)
            {
                var p = parameters.Get(i);
                if (!(string.Equals("RETURN_VALUE", p.GetName()) && p.GetDirection() == 1))
                {
                    count++;
                    // Metadata is paired with the query parameter at the same index i, not by
                    // name.
                    AddSPParam(statement, p, procedureParameters[i], count);
                }
            }
        }

        /// <summary>
        /// Returns null for a null parameter or a null original value. Otherwise the value is
        /// normalised by the subclass and then coerced by type code. A type code with no case
        /// throws.
        /// </summary>
        protected internal object GetParameterValue(QueryParameter p, int normalizedDbType)
        {
            Object value;
            if (p == null || p.GetOriginalValue() == null)
            {
                return null;
            }
            value = p.GetOriginalValue();
            var options = 0;
            if (StringUtil.ToBoolean(GetConnectionProperty("ReplaceInvalidDatesWithNull"), false))
            {
                options = NV_REPLACE_INVALID_DATES_WITH_NULL;
            }
            value = NormalizeValue(value, normalizedDbType, options);
            switch (normalizedDbType)
            {
                // Codes 1 and 13, "binary" and "object" in GetDataTypeName, must already be byte
                // arrays after normalisation, or the call throws.
                case 1:
                    if (!(value is byte[]))
                    {
                        throw Exception("The value of parameter '" + p.GetName() + "' is not a valid binaray data.");
                    }
                    break;
                case 13:
                    if (!(value is byte[]))
                    {
                        throw Exception("The value of parameter '" + p.GetName() + "' is not a valid blob data.");
                    }
                    break;
                case 3:
                    if (!(value is bool))
                    {
                        // A value that is not bool is converted from its string form, with false
                        // as the default.
                        value = StringUtil.ToBoolean(p.GetValueAsString(), false);
                    }
                    break;
                case 5:
                    break;
                case 6:
                    break;
                case 7:
                    // Code 7 ends up as decimal and code 8 as double. An empty string gives null
                    // and an unparseable one gives 0.
                    if (!(value is decimal))
                    {
                        string sValue = p.GetValueAsString();
                        if (StringUtil.IsNullOrEmpty(sValue))
                        {
                            value = null;
                        }
                        else
                        {
                            decimal number;
                            value = decimal.TryParse(sValue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number) ? number : 0m;
                        }
                    }
                    break;
                case 8:
                    if (!(value is double))
                    {
                        string sValue = p.GetValueAsString();
                        if (StringUtil.IsNullOrEmpty(sValue))
                        {
                            value = null;
                        }
                        else
                        {
                            // Double and float follow the same rule as decimal: empty text gives
                            // null and unparseable text gives zero.
                            value = StringUtil.ToDouble(sValue, 0d);
                        }
                    }
                    break;
                case 15:
                    if (!(value is float))
                    {
                        string sValue = p.GetValueAsString();
                        if (StringUtil.IsNullOrEmpty(sValue))
                        {
                            value = null;
                        }
                        else
                        {
                            value = StringUtil.ToFloat(sValue, 0f);
                        }
                    }
                    break;
                case 2:
                case 10:
                case 11:
                    // A bool becomes 1 or 0. Otherwise text is converted with ToInt and a default
                    // of 0, so "42" becomes 42 and "abc" becomes 0.
                    if (value is bool)
                    {
                        value = (bool)value ? 1 : 0;
                    }
                    else if (!(value is int))
                    {
                        string sValue = p.GetValueAsString();
                        if (StringUtil.IsNullOrEmpty(sValue))
                        {
                            value = null;
                        }
                        else
                        {
                            value = StringUtil.ToInt(sValue, 0);
                        }
                    }
                    break;
                case 12:
                    // An int or a long passes through. Text goes through long.Parse, which throws
                    // on non-integer text, where the other numeric branches fall back to zero.
                    if (!(value is int || value is long))
                    {
                        string sValue = p.GetValueAsString();
                        if (StringUtil.IsNullOrEmpty(sValue))
                        {
                            value = null;
                        }
                        else
                        {
                            value = long.Parse(sValue);
                        }
                    }
                    break;
                case 17:
                    break;
                case 16:
                    // Code 16 always sends the parameter's string form, whatever NormalizeValue
                    // returned.
                    value = p.GetValueAsString();
                    break;
                case 9:
                    break;
                default:
                    throw Exception("Does not support data type: " + p.GetDataType() + ".");
            }

            return value;
        }
        /// <summary>
        /// Builds the result returned after an INSERT or UPDATE. For an INSERT it returns the
        /// identity query's rows; for an UPDATE it returns the rows that match the update's
        /// criteria. It returns null for other statements, or when no identity SQL is available.
        /// The nested ExecuteQuery calls run SELECT-style text, which takes the reader branch, so
        /// they do not loop back here.
        /// </summary>
        protected internal IResultSet UpdateLastResultSet(SQLQuery sqlQuery, QueryParameterCollection commandParameters)
        {
            Log("Invoking updateLastResultSet. ", VERBOSITY_INFO);
            var table = sqlQuery.GetQuery().GetStatement().GetTable();
            IResultSet resultSet;
            if (sqlQuery.GetQuery().GetInsert() != null)
            {
                // Takes the first auto-increment column found. A table with none skips the
                // identity query.
                var columns = GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
                String identityName = null;
                for (var i = 0; columns != null && i < columns.Length; i++)
                {
                    if (columns[i].GetIsAutoIncrement())
                    {
                        identityName = columns[i].GetColumnName();
                        break;
                    }
                }
                if (!StringUtil.IsNullOrEmpty(identityName))
                {
                    string sql = GetIdentityValueSql(identityName, table.GetCatalog(), table.GetSchema(), table.GetName());
                    Log("getIdentityValueSql: " + sql, VERBOSITY_INFO);
                    if (!StringUtil.IsNullOrEmpty(sql))
                    {
                        // The identity SQL runs as command type 1 with no parameters and behavior
                        // 0.
                        resultSet = ExecuteQuery(new SQLQuery(SqlParser.Parse(sql), 1), null, 0);
                        return resultSet;
                    }
                }
            }
            else if (sqlQuery.GetQuery().GetUpdate() != null)
            {
                var updateStatement = sqlQuery.GetQuery().GetUpdate();
                var sqlBuilder = SqlBuilder.CreateBuilder(dbFactory.GetDialect());
                var opts = rebuildOptions.Clone();
                // Parameter values are written into the SQL text, because the follow-up SELECT
                // runs with no parameter collection.
                opts.SetResolveParameterValues(true);
                sqlBuilder.SetBuildOptions(opts);
                sqlBuilder.SetStatement(new SqlSelectStatement(sqlBuilder.GetDialectProcessor()));

                // Date-time values are written using the SourceDatetimeStringFormat setting, or
                // the default pattern shown when that setting is absent.
                ParameterBinder.ResolveParameterValues(sqlQuery.GetQuery(), commandParameters, ConfigReader.Instance.GetConfigAsString(DbOptions.SourceDatetimeStringFormat, "yyyy-MM-dd'T'HH:mm:ss.fffzzz"));

                // Builds SELECT * against the updated table with the UPDATE's own criteria, so the
                // result holds the rows the update targeted.
                var selectColumns = new SqlCollection<SqlColumn>();
                selectColumns.Add(new SqlWildcardColumn());
                sqlBuilder.SetColumns(selectColumns);
                sqlBuilder.SetCriteria(updateStatement.GetCriteria());
                sqlBuilder.SetTable(updateStatement.GetTable());

                Log("Select SQL: " + sqlBuilder.Build(), VERBOSITY_INFO);
                resultSet = ExecuteQuery(new SQLQuery(SqlParser.Parse(sqlBuilder.Build()), 1), null, 0);
                return resultSet;
            }

            resultSet = null;
            return resultSet;
        }

        private QueryParameterCollection ConvertToResultQueryParameters(string sql, QueryParameterCollection commandParameters)
        {
            string catalogName = null;
            string schemaName = null;
            string productName = null;
            var names = IntParser.SplitName(new SqlTokenizer(sql));
            // SplitName gives catalog, schema and name, null where the name has fewer parts.
            if (names[0] != null)
            {
                catalogName = names[0];
            }

            if (names[1] != null)
            {
                schemaName = names[1];
            }

            if (names[2] != null)
            {
                productName = names[2];
            }

            var parameters = GetProcedureParameters(catalogName, schemaName, productName);
            // If even one caller parameter has a name, every slot is matched by name and position
            // is ignored.
            var allParametersUnnamed = true;
            if (commandParameters != null)
            {
                foreach (QueryParameter parameter in commandParameters)
                {
                    if (!StringUtil.IsNullOrEmpty(parameter.GetName()))
                    {
                        allParametersUnnamed = false;
                        break;
                    }
                }
            }
            // A leading RETURN_VALUE of type 5 takes no caller value, so positional matching
            // shifts by one. Metadata slot i then reads caller index i - 1.
            var hasReturnValue = false;
            if (parameters.Length > 0)
            {
                hasReturnValue = StringUtil.IsEqual(parameters[0].GetParameterName(), "RETURN_VALUE") &&
                    parameters[0].GetParamType() == 5;
            }
            var spQueryParameters = new QueryParameterCollection();
            for (var i = 0; i < parameters.Length; i++)
            {
                var parameter = parameters[i];
                object queryValue = null;
                if (parameter.GetParamType() == 2 || parameter.GetParamType() == 1)
                {
                    QueryParameter queryParameter;
                    if (allParametersUnnamed)
                    {
                        // Get from index
                        var index = i;
                        if (hasReturnValue)
                        {
                            index = i - 1;
                        }
                        queryParameter = index >= 0 && index < commandParameters.Size() ? commandParameters.Get(index) : null;
                    }
                    else
                    {
                        // Get from name
                        queryParameter = GetQueryParameterByParameterName(commandParameters, parameter.GetParameterName());
                    }
                    queryValue = queryParameter == null ? null : queryParameter.GetOriginalValue();
                }
                var inOrOutParameter = new QueryParameter(parameter.GetParameterName(), queryValue);
                inOrOutParameter.SetDirection(ToQueryParameterDirection(parameter.GetParamType()));
                inOrOutParameter.SetDataType(parameter.GetDataType());
                spQueryParameters.Add(inOrOutParameter);
            }
            // A caller's own RETURN_VALUE with direction 1 is appended after the rebuilt list.
            var procedureReturnValueParameter = GetQueryParameterByParameterName(commandParameters, "RETURN_VALUE");
            if (procedureReturnValueParameter != null && procedureReturnValueParameter.GetDirection() == 1)
            {
                spQueryParameters.Add(procedureReturnValueParameter);
            }
            return spQueryParameters;
        }
        /// <summary>
        /// Linear search that returns the first parameter whose name matches, or null.
        /// </summary>
        private QueryParameter GetQueryParameterByParameterName(QueryParameterCollection commandParameters, string parameterName)
        {
            for (var i = 0; i < commandParameters.Size(); i++)
            {
                var parameter = commandParameters.Get(i);
                if (StringUtil.IsEqual(parameter.GetName(), parameterName))
                {
                    return parameter;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the exception rather than throwing it, so callers write "throw Exception(...)".
        /// The source is GetName() followed by "DataAccess".
        /// </summary>
        protected internal MIRORELException Exception(string message)
        {
            return new MIRORELException(GetName() + "DataAccess", message);
        }

        /// <summary>
        /// Does nothing without a logger. Messages get a "[RealDB:name] " prefix.
        /// </summary>
        protected internal void Log(string message, int verbosity)
        {
            if (logger == null)
            {
                return;
            }
            logger.Log(verbosity, string.Empty, "[RealDB:" + GetName() + "] " + message);
        }

        /// <summary>
        /// Passes the format and its arguments to the logger under the source "RealDB", without the
        /// name prefix.
        /// </summary>
        protected internal void Log(int verbosity, String format, string[] args)
        {
            if (logger == null)
            {
                return;
            }
            logger.Log(verbosity, "RealDB", format, args);
        }

        /// <summary>
        /// Maps upper-case SQL type names to the same codes as GetTypeCode. Any name not listed,
        /// including null, falls back to 16, which GetDataTypeName calls "string".
        /// </summary>
        protected internal static int ConvertSQLTypeToTypeCode(string sqlType)
        {
            if (StringUtil.IsEqual(sqlType, "BINARY"))
            {
                return 1;
            }
            else if (StringUtil.IsEqual(sqlType, "BIT"))
            {
                return 3;
            }
            else if (StringUtil.IsEqual(sqlType, "DATE"))
            {
                return 5;
            }
            else if (StringUtil.IsEqual(sqlType, "TIMESTAMP"))
            {
                return 6;
            }
            else if (StringUtil.IsEqual(sqlType, "TIME"))
            {
                return 17;
            }
            else if (StringUtil.IsEqual(sqlType, "DECIMAL"))
            {
                return 7;
            }
            else if (StringUtil.IsEqual(sqlType, "DOUBLE"))
            {
                return 8;
            }
            else if (StringUtil.IsEqual(sqlType, "SMALLINT"))
            {
                return 10;
            }
            else if (StringUtil.IsEqual(sqlType, "INTEGER"))
            {
                return 11;
            }
            else if (StringUtil.IsEqual(sqlType, "BIGINT"))
            {
                return 12;
            }
            else if (StringUtil.IsEqual(sqlType, "FLOAT"))
            {
                return 15;
            }
            else if (StringUtil.IsEqual(sqlType, "VARCHAR"))
            {
                return 16;
            }
            return 16;
        }

        /// <summary>
        /// Null and DBNull both give the fallback. Any other value goes through Convert, which
        /// throws when it cannot convert.
        /// </summary>
        public static int Obj2Int(object obj, int nullVal)
        {
            return obj != null && obj != DBNull.Value ? Convert.ToInt32(obj) : nullVal;
        }

        public static bool Obj2Bool(object obj, bool nullVal)
        {
            return obj != null && obj != DBNull.Value ? Convert.ToBoolean(obj) : nullVal;
        }

        public static string Obj2Str(object obj, string nullVal)
        {
            return obj != null && obj != DBNull.Value ? Convert.ToString(obj) : nullVal;
        }

        /// <summary>
        /// Returns the name for each code the other mappings produce, and an empty string for any
        /// other code.
        /// </summary>
        public static string GetDataTypeName(int dataType)
        {
            switch (dataType)
            {
                case 1:
                    return "binary";
                case 3:
                    return "boolean";
                case 5:
                    return "date";
                case 6:
                    return "datetime";
                case 7:
                    return "decimal";
                case 8:
                    return "double";
                case 2:
                    return "tinyint";
                case 10:
                    return "smallint";
                case 11:
                    return "integer";
                case 12:
                    return "bigint";
                case 15:
                    return "float";
                case 16:
                    return "string";
                case 17:
                    return "time";
                case 13:
                    return "object";
                case 9:
                    return "UUID";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Turns metadata parameter types into query directions: 1 gives 0, 2 gives 2, and 4 or 5
        /// give 1. Every other type, including 0, gives 0, the input direction.
        /// </summary>
        private static int ToQueryParameterDirection(int type)
        {
            if (type == 1)
            {
                return 0;
            }
            else if (type == 2)
            {
                return 2;
            }
            else if (type == 4 || type == 5)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Looks up the procedure name in one of three places. For command type 4 it comes from the
        /// SQL text; otherwise it comes from an EXEC statement's table, then from a callable's
        /// table. Returns null when there are no parameters.
        /// </summary>
        private SpParameterInfo[] GetSpParameterInfos(SQLQuery sqlQuery, QueryParameterCollection parameters)
        {
            if (parameters == null || parameters.Size() <= 0)
            {
                return null;
            }
            string catalogName = null;
            string schemaName = null;
            string productName = null;
            var sqlParser = sqlQuery.GetQuery();
            if (sqlQuery.GetCommandType() == 4)
            {
                var names = IntParser.SplitName(new SqlTokenizer(sqlParser.GetOriginal()));
                if (names[0] != null)
                {
                    catalogName = names[0];
                }

                if (names[1] != null)
                {
                    schemaName = names[1];
                }

                if (names[2] != null)
                {
                    productName = names[2];
                }
            }
            else
            {
                if (sqlQuery.GetQuery().GetExec() != null)
                {
                    var table = sqlParser.GetExec().GetTable();
                    catalogName = table.GetCatalog();
                    schemaName = table.GetSchema();
                    productName = table.GetName();
                }
                else
                {
                    if (sqlParser.GetCallable() != null)
                    {
                        var table = sqlParser.GetCallable().GetTable();
                        catalogName = table.GetCatalog();
                        schemaName = table.GetSchema();
                        productName = table.GetName();
                    }
                }
            }
            if (productName != null)
            {
                return GetProcedureParameters(catalogName, schemaName, productName);
            }
            // With no procedure name, returns an array of nulls the same length as the parameters.
            // FillSPQueryParameters can then index it by position, and AddSPParam gets null
            // metadata.
            SpParameterInfo[] sppms = new SpParameterInfo[parameters.Size()];
            return sppms;
        }

        /// <summary>
        /// Copies every proxy property under a lower-cased name so BuildConnectionString can read
        /// it. It then builds a new property set holding only the listed settings and the derived
        /// connection string. The command timeout is taken from the proxy's "cachecommandtimeout"
        /// property.
        /// </summary>
        private IDataConnection ConvertProxyConnection(ApiServerConnectionBase sourceConnection)
        {
            var props = new TypedHashtable<string, string>();
            var propertyNames = sourceConnection.ListConnectionPropertyNames();
            var enumerator = propertyNames.GetTypedEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    var propertyName = enumerator.Current;
                    var propertyValue = sourceConnection.GetConnectionProperty(propertyName);
                    props.Put(StringUtil.ToLowerCase(propertyName), propertyValue);
                }
            }
            finally
            {
                // Disposes the enumerator even if reading a property throws.
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }

            string connectionString = BuildConnectionString(props);

            var newProps = new ObjectHashtable();
            PutIfNotContains(newProps, "convertdatetimetogmt", sourceConnection.GetConnectionProperty("convertdatetimetogmt"));
            PutIfNotContains(newProps, "DateTimeStringFormat", sourceConnection.GetConnectionProperty("DateTimeStringFormat"));
            PutIfNotContains(newProps, "BooleanAsBit", sourceConnection.GetConnectionProperty("BooleanAsBit"));
            PutIfNotContains(newProps, "QueryPassthrough", sourceConnection.GetConnectionProperty(ConnectionOptions4.QueryPassthroughSetting));
            PutIfNotContains(newProps, "ignoretypeerrors", sourceConnection.GetConnectionProperty("ignoretypeerrors"));
            PutIfNotContains(newProps, "connectionstring", connectionString);
            PutIfNotContains(newProps, "commandtimeout", sourceConnection.GetConnectionProperty("cachecommandtimeout"));
            var targetConnection = new RealDbDataConnection(newProps, dataConnection.GetLogger());
            return targetConnection;
        }
        /// <summary>
        /// Lower-cases the key. A non-null value is stored, replacing any earlier one, while a null
        /// value removes the key.
        /// </summary>
        private static void PutIfNotContains(ObjectHashtable props, string key, string value)
        {
            string realKey = key.ToLower();
            if (value != null)
            {
                props.Put(realKey, value);
            }
            else
            {
                if (props.ContainsKey(realKey))
                {
                    props.RemoveAndReturn(realKey);
                }
            }
        }
        protected RealDbDataAccess() : base()
        {
        }

        protected internal DbOption dbOption = null;
        protected internal IDataConnection dataConnection = null;
        protected internal ILogger logger = null;
        /// <summary>
        /// Command timeout in seconds; Connect replaces this default with the "commandtimeout"
        /// property.
        /// </summary>
        private int commandTimeout = 30;
        /// <summary>
        /// Starts at -1, which casts to IsolationLevel.Unspecified in BeginTransaction.
        /// </summary>
        private int isolationLevel = -1;
        private IBulkTransfer bulkTransfer = null;
        protected internal RebuildOptions rebuildOptions = null;

        protected internal ConnectionProvider dbFactory = null;
        /// <summary>
        /// Null means not connected. CheckConnection, Connect and Disconnect all test this field.
        /// </summary>
        public DbConnection connection = null;

        /// <summary>
        /// Only one transaction is tracked. Commit, rollback and Disconnect clear it.
        /// </summary>
        private DbTransaction transaction = null;
        /// <summary>
        /// Stays false until Connect sets it to true.
        /// </summary>
        private bool autoCommit = false;
        private RealDbModifier realDbModifier = null;
        /// <summary>
        /// Holds the command built by the most recent ExecuteQuery.
        /// </summary>
        private DbCommand dbCommand = null;

        internal string providerName2;
        internal string dataSourceName;
        internal string serverName;
        internal int portNumber;
        internal string databaseName;
        internal string userName;
        internal bool isConnectionOpen;
    }
}
