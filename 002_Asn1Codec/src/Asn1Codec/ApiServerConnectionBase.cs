/*
 * Implements the shared body of a data connection. A string-keyed property table configures it,
 * OpenConnection runs a fixed chain of setup steps that ends by connecting the data-access object,
 * and CloseConnection disconnects and wipes the state of an open connection. Requests for
 * catalogs, schemas, tables, views, columns, indexes, procedures and parameters first ask the
 * SqlCacheManager built in the constructor and otherwise fall back to the object from
 * GetDataAccess, optionally wrapped in ChainedDataAccess and, for tables and views, in
 * TableFilterProxy. Fetched names are rewritten per the ReturnCatalog, ReturnSchema and
 * UpperCaseIdentifiers properties, and with caching on the result is stored back. The public Find
 * methods add %-pattern filtering, hidden and pseudo-column filtering and sorting on top, and a
 * SQL statement can be walked to gather, per referenced table, the columns it can see.
 */
namespace Asn1Codec {
    using System;
    using System.Collections;
    using System.IO;

    /// <summary>
    /// Abstract data connection providing common methods for DataSources to implement.
    /// </summary>
    public abstract partial class ApiServerConnectionBase : EvdeFen.Sql.IDataConnection, ConnectionBase4 {

        /// <summary>
        /// Static, so one lock object is shared by every connection. NextConnectionId takes it to
        /// hand out ids, and GetIndexInfos and GetProcedureParameters hold it for their whole
        /// lookup, so at most one of those lookups runs at a time across all connections in the
        /// process. Being public, outside code can lock on it as well.
        /// </summary>
        public static object SyncLock = new object();

        /// <summary>
        /// Counter behind NextConnectionId. It starts at 1 and is read and incremented only under
        /// SyncLock, so the first connection gets id "1", the next "2", and so on.
        /// </summary>
        private static long nextConnectionNumber = 1L;

        /// <summary>
        /// Parses a catalog, schema or table argument that may carry % at either end into a match
        /// kind and the text to match. FindAllTables and FilterTableSet hand PartKind and PartName
        /// to TableInfoCollection.Filter, once for each of the three name columns.
        /// </summary>
        internal sealed class NameParts {
            /// <summary>
            /// Match codes stored in PartKind and passed unchanged to Filter; MatchNone means the
            /// argument imposes no filter, and callers then skip Filter altogether.
            /// </summary>
            internal const int MatchNone = 0;
            internal const int MatchExact = 1;
            internal const int MatchStartsWith = 2;
            internal const int MatchEndsWith = 3;
            internal const int MatchContains = 4;

            /// <summary>
            /// One of the Match* codes above, chosen from where % appears in the pattern.
            /// </summary>
            public int PartKind;

            /// <summary>
            /// Text compared by Filter: the pattern with its % markers cut off and passed through
            /// StringUtil.Rl, or null when the pattern was null.
            /// </summary>
            public string PartName;

            /// <summary>
            /// Set only in the exact (no %) case and taken before StringUtil.Rl runs, so
            /// FilterTableSet can give it to LoadTableSet as a concrete name. For null, a lone "%"
            /// or any wildcard pattern it stays null, the load fetches everything, and Filter
            /// narrows the result afterwards.
            /// </summary>
            public string RawName = null;

            /// <summary>
            /// The tests run in a fixed order: null and a lone "%" first, then % at both ends, then
            /// trailing only, then leading only, and anything else is exact. Example: "%ord%" is
            /// MatchContains, "ord%" is MatchStartsWith with "ord", "%ord" is MatchEndsWith with
            /// "ord", and "orders" is MatchExact with RawName "orders".
            /// </summary>
            public NameParts(string pattern) {
                if (pattern == null) {
                    PartKind = MatchNone;
                }
                else if (MelmeTro.unauth_rst.StringsEqual<string, string>(pattern, "%", 96, 29)) {
                    PartKind = MatchNone;
                }
                else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(pattern, "%", 636, 596) && AuthenticatedAesStream.CheckSuffix<string, string>(pattern, "%", 13, 50)) {
                    PartKind = MatchContains;
                    // Substring is given 1 and Length - 1, the bounds of the text between the two
                    // markers.
                    pattern = ByteConverter.Substring(pattern, 1, pattern.Length - 1);
                }
                else if (AuthenticatedAesStream.CheckSuffix<string, string>(pattern, "%", 291, 284)) {
                    PartKind = MatchStartsWith;
                    pattern = ByteConverter.Substring(pattern, 0, pattern.Length - 1);
                }
                else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(pattern, "%", 93, 117)) {
                    PartKind = MatchEndsWith;
                    pattern = ByteConverter.SubstringFrom(pattern, 1);
                }
                else {
                    // No % at either end; a % in the middle, as in "o%d", also lands here, so the
                    // whole string is an exact name and is also kept in RawName.
                    PartKind = MatchExact;
                    RawName = pattern;
                }
                // A null pattern skips StringUtil.Rl, so PartName stays null together with
                // MatchNone.
                if (pattern != null) {
                    pattern = StringUtil.Rl(pattern);
                }
                PartName = pattern;
            }
        }

        /// <summary>
        /// Data-access wrapper that QueryTables and QueryViews put outermost on the chain. It lets
        /// the "Tables" and "Views" connection properties restrict, extend or pass through the list
        /// that the inner access object returns.
        /// </summary>
        internal sealed class TableFilterProxy : EvdeFen.Sql.ProxyIDataAccess {

            /// <summary>
            /// The owning connection becomes Session, which supplies the filter properties, the
            /// current catalog and schema, and identifier normalization.
            /// </summary>
            public TableFilterProxy(EvdeFen.Sql.IDataAccess next, ApiServerConnectionBase connection) : base(next) {
                Session = connection;
            }

            public override EvdeFen.Sql.TableInfo[] GetTables(string catalog, string schema, string table) {
                return FilterTablesOrViews(catalog, schema, table, CacheObjectKind.n);
            }

            public override EvdeFen.Sql.TableInfo[] GetViews(string catalog, string schema, string table) {
                return FilterTablesOrViews(catalog, schema, table, CacheObjectKind.v);
            }

            /// <summary>
            /// Fetches the unfiltered list from the next node and returns it unchanged when the
            /// matching property ("Tables" for kind n, "Views" otherwise) is empty. Otherwise each
            /// filter entry is either "*", meaning keep every fetched item, or a possibly qualified
            /// name. Names that fit the current catalog and schema are returned, reusing the
            /// fetched entry when there is one and creating a minimal TABLE or VIEW entry when not.
            /// Example: fetched [A, B] with filter "A,Extra" gives A and a new Extra; filter
            /// "*,Extra" gives A, B and Extra.
            /// </summary>
            public EvdeFen.Sql.TableInfo[] FilterTablesOrViews(string catalog, string schema, string table, CacheObjectKind kind) {
                TableInfoCollection available;
                if (kind == CacheObjectKind.n) {
                    // A result that is not an array, null included, is treated as an empty list,
                    // so the filter can still add entries of its own.
                    object found = _next.GetTables(catalog, schema, table);
                    available = new TableInfoCollection(
                        found is EvdeFen.Sql.TableInfo[] ? (EvdeFen.Sql.TableInfo[])found : new EvdeFen.Sql.TableInfo[0]);
                }
                else {
                    object found = _next.GetViews(catalog, schema, table);
                    available = new TableInfoCollection(
                        found is EvdeFen.Sql.TableInfo[] ? (EvdeFen.Sql.TableInfo[])found : new EvdeFen.Sql.TableInfo[0]);
                }
                // Read on every call, so a change to the property takes effect on the next lookup.
                string filter = kind == CacheObjectKind.n ? Session.GetConnectionProperty("Tables") : Session.GetConnectionProperty("Views");
                if (string.IsNullOrEmpty(filter)) {
                    return available.ToArray();
                }
                // With multi-catalog or multi-schema support the caller's arguments are used as
                // given, possibly null. Otherwise the connection's own names are used, passed
                // through NormalizeIdentifier so they are in the same form as the table names
                // built below.
                bool multipleCatalogs = ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false);
                bool multipleSchemas = ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false);
                string catalogName = multipleCatalogs ? catalog : Session.NormalizeIdentifier(Session.GetCatalogName());
                string schemaName = multipleSchemas ? schema : Session.NormalizeIdentifier(Session.GetSchemaName());
                // Each entry is examined on its own, and named entries are added to the requested
                // list in the order they appear in the property.
                string[] names = StringUtil.r(filter, true, ',', true, true);
                TypedList<EvdeFen.Sql.SqlTable> requested = new TypedList<EvdeFen.Sql.SqlTable>();
                bool includeAll = false;
                foreach (string name in names) {
                    // "*" only sets a flag here; the fetched items are merged later, before any
                    // requested names are added.
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "*", 136, 245)) {
                        includeAll = true;
                    }
                    else {
                        EvdeFen.Sql.SqlTokenizer tokenizer = new EvdeFen.Sql.SqlTokenizer(name);
                        // The tokenized entry yields three parts: parts[0] is checked against the
                        // catalog, parts[1] against the schema, and parts[2] is the table name. An
                        // empty qualifier accepts any catalog or schema.
                        string[] parts = IntParser.w(tokenizer);
                        // An entry qualified with another catalog or schema is dropped without
                        // error. Example: with schema "dbo", both "dbo.A" and "A" are kept, while
                        // "other.A" is ignored.
                        if ((string.IsNullOrEmpty(parts[0]) || StringUtil.ru(parts[0], catalogName)) &&
                            (string.IsNullOrEmpty(parts[1]) || StringUtil.ru(parts[1], schemaName))) {
                            requested.Add(new EvdeFen.Sql.SqlTable(catalogName, schemaName, parts[2], parts[2]));
                        }
                    }
                }

                // With "*" every fetched item is copied first, so a requested name that is already
                // among them is skipped below rather than added twice.
                TableInfoCollection result = new TableInfoCollection();
                if (includeAll) {
                    result.MergeFrom(available);
                }
                TypedEnumerator<EvdeFen.Sql.SqlTable> tableEnum = requested.GetTypedEnumerator();
                try {
                    while (tableEnum.MoveNext()) {
                        EvdeFen.Sql.SqlTable requestedTable = tableEnum.Current;
                        string tableName = Session.NormalizeIdentifier(requestedTable.GetName());
                        EvdeFen.Sql.TableInfo info = null;
                        // A result of -1 means the source did not return the name; a found item is
                        // reused as is, so its real properties survive.
                        int index = available.FindTableIndex(catalogName, schemaName, tableName);
                        if (index > -1) {
                            if (includeAll) {
                                continue;
                            }
                            info = available.GetAt(index);
                        }
                        // A requested name that the source did not return is still listed, as an
                        // entry carrying only catalog, schema, name and the type TABLE or VIEW.
                        if (info == null) {
                            if (kind == CacheObjectKind.n) {
                                info = new EvdeFen.Sql.TableInfo(catalogName, schemaName, tableName, "TABLE", null, null, false, null);
                            }
                            else {
                                info = new EvdeFen.Sql.TableInfo(catalogName, schemaName, tableName, "VIEW", null, null, false, null);
                            }
                        }
                        result.Add2(info);
                    }
                }
                finally {
                    // The enumerator is disposed only if it implements IDisposable, and also when
                    // the loop throws.
                    if (tableEnum is IDisposable) {
                        ((IDisposable)tableEnum).Dispose();
                    }
                }
                return result.ToArray();
            }
        }

        /// <summary>
        /// The default Server.
        /// </summary>
        public const string ProviderName = "EvdeFen";

        /// <summary>
        /// The name of the connection property that stores the connection string. 
        /// </summary>
        public const string ConnectionObjectKey = "connectionobject";

        /// <summary>
        /// The value -1; the constructor starts LogVerbosity and context.RetryCount at the same -1.
        /// </summary>
        public const int UnsetLevel = -1;

        /// <summary>
        /// Powers of two: 16, 256, 4,096, 65,536, 1,048,576 and 16,777,216.
        /// </summary>
        public const int Size16 = (1 << 4);

        public const int Size256 = (1 << 8);

        public const int Size4K = (1 << 12);

        public const int Size64K = (1 << 16);

        public const int Size1M = (1 << 20);

        public const int Size16M = (1 << 24);

        public const string DefaultTimeout = "600";

        /// <summary>
        /// Starts at -1 in the constructor.
        /// </summary>
        public int LogVerbosity;

        /// <summary>
        /// Maintains a cache of database metadata.
        /// </summary>
        private SqlCacheManager cacheManager;

        /// <summary>
        /// Built by InitializeLogging during open and closed and dropped by CloseConnection;
        /// LogMessage skips it while it is null.
        /// </summary>
        private EvdeFen.Sql.ILogger logger;
        /// <summary>
        /// Result-set session set by SetActiveSession; ResetState closes it when an open connection
        /// is closed.
        /// </summary>
        private ResultSetWrapper activeSession;
        private BulkRowsStore bulkRowsStore;
        /// <summary>
        /// Created on first use by CreateCacheDataAccess with the logger current at that moment.
        /// ResetState releases and drops it, so the first cache access after reopening gets a fresh
        /// one.
        /// </summary>
        private dbops.RealDbDataContextFactory contextFactory;
        /// <summary>
        /// Becomes true only as the last step of OpenCore and false again in ResetState. While it
        /// is false, GetCatalogName and GetSchemaName fall back to defaults and
        /// SetConnectionProperty accepts every name.
        /// </summary>
        private bool isOpen;
        /// <summary>
        /// External log sink. When set, InitializeLogging routes the log channel to it, even when
        /// no log file was configured.
        /// </summary>
        private ILogSource logSource;
        /// <summary>
        /// Both modes start at the NullHandlingOptions defaults and are replaced during open only
        /// if "emptyvaluemode" or "nullvaluemode" is present.
        /// </summary>
        internal NullHandlingOptions EmptyValueMode;
        internal NullHandlingOptions NullValueMode;
        // Milliseconds the provider sets while a trial licence nears its end.
        internal int TrialDelay;
        /// <summary>
        /// Flag kept by SetTracing and read by IsTracing.
        /// </summary>
        private bool tracing;
        /// <summary>
        /// Object that CloseNativeConnection closes; it is set through SetNativeConnection.
        /// </summary>
        private ResultSetBase nativeConnection;

        internal long LastTicks;
        internal string ConnectionLabel;


        /// <summary>
        /// Each concrete connection supplies its own StatementCache.
        /// </summary>
        public abstract StatementCache CreateDataContext();

        /// <summary>
        /// Chains to the named constructor with a null name.
        /// </summary>
        public ApiServerConnectionBase() : this((string)null) {
        }

        /// <summary>
        /// The context, properties and formatSettings are created before anything writes to them,
        /// and cacheManager is constructed with this connection once the connection id is assigned.
        /// The name goes to formatSettings, where OpenConnection reads it back as the edition shown
        /// in its log.
        /// </summary>
        public ApiServerConnectionBase(string name) {
            context = new RequestFinisher.ConnectionContext();
            LogVerbosity = -1;
            properties = new TypedHashtable<string, object>();
            formatSettings = new FormatSettings();
            // A fresh id from SqlFunctions.IdGenerator labels the connection; GetConnectionTag
            // returns it and InitializeLogging uses it to name the sink channel.
            context.ConnectionText = SqlFunctions.IdGenerator.NewId();
            connectionId = null;
            isOpen = false;
            logSource = null;
            context.SecondOption = null;
            EmptyValueMode = NullHandlingOptions.EmptyMode;
            NullValueMode = NullHandlingOptions.DefaultMode;
            context.ThirdOption = new FormulaFactory();
            tracing = false;
            nativeConnection = null;
            // context.RetryCount is also where SetVerbosity stores its level; -1 is its starting
            // value.
            context.RetryCount = -1;
            // Replaces the null set above with the next number from the shared counter; LogMessage
            // prefixes every line sent to the logger with it.
            connectionId = NextConnectionId();
            cacheManager = new SqlCacheManager(this);
            formatSettings.SetName(name);
        }

        /// <summary>
        /// Gets the connection catalog/database from the properties provided. 
        /// If none are provided the default from the provider is returned.
        /// </summary>
        /// <returns>Connection catalog/database.</returns>
        public string GetCatalogName() {
            // The provider may name a different property for the catalog through the
            // CatalogProperty option; otherwise "catalog" is read. StoreConnectionProperty also
            // copies such a custom property into "catalog".
            string catalogProperty = ConfigReader.i.GetConfigAsString(EvdeFen.Sql.DbOptions.CatalogProperty);
            string catalog;
            if (string.IsNullOrEmpty(catalogProperty)) {
                catalog = GetConnectionProperty("catalog");
            }
            else {
                catalog = GetConnectionProperty(catalogProperty);
            }
            // Defaults apply only before the connection is open. Example: closed, no catalog set,
            // no DefaultCatalog option: the result is ProviderName, "EvdeFen". Once open, a
            // catalog that was never set comes back as "".
            if (!isOpen && catalog == null) {
                string defaultCatalog = ConfigReader.i.GetConfigAsString(EvdeFen.Sql.DbOptions.DefaultCatalog);
                if (!string.IsNullOrEmpty(defaultCatalog)) {
                    catalog = defaultCatalog;
                }
                else {
                    catalog = ProviderName;
                }
            }
            // Null or empty becomes "", so the value passed on is never null.
            if (string.IsNullOrEmpty(catalog)) {
                catalog = "";
            }
            // With UpperCaseIdentifiers on, the name goes through NormalizeName, the call
            // NormalizeIdentifier also uses.
            if (UsesUpperCaseIdentifiers()) {
                catalog = MelmeTro.unauth_rst.NormalizeName<string>(catalog, 61, 107);
            }
            return catalog;
        }

        /// <summary>
        /// Gets the schema from the properties provided. If none are provided the default from the provider is returned.
        /// </summary>
        /// <returns>Connection schema.</returns>
        public string GetSchemaName() {
            // GetSchemaSetting is consulted first and yields a value only when
            // AllowMultipleSchemas is on ("schema", then "profile"); otherwise it gives "" and the
            // SchemaProperty option or "schema" is read instead.
            string schemaName = GetSchemaSetting();
            if (!(schemaName != null && schemaName.Length > 0)) {
                string schemaProperty = ConfigReader.i.GetConfigAsString(EvdeFen.Sql.DbOptions.SchemaProperty);
                if (string.IsNullOrEmpty(schemaProperty)) {
                    schemaName = GetConnectionProperty("schema");
                }
                else {
                    schemaName = GetConnectionProperty(schemaProperty);
                }
            }
            // Before open, a schema that was never set becomes "APIServer". Unlike the catalog, an
            // open connection with no schema returns null here, and an empty value is returned
            // unchanged.
            if (!isOpen && schemaName == null) {
                schemaName = "APIServer";
            }
            // Null is skipped because it is a valid result of this method.
            if (UsesUpperCaseIdentifiers() && schemaName != null) {
                schemaName = MelmeTro.unauth_rst.NormalizeName<string>(schemaName, 527, 601);
            }
            return schemaName;
        }

        /// <summary>
        /// Whether the connection is open.
        /// </summary>
        public bool IsConnected() {
            return isOpen;
        }

        /// <summary>
        /// Removes every property whose key starts with prefix; a null or empty prefix clears the
        /// whole table. Example: prefix "cache" removes "cacheschema" and "cachecommandtimeout" and
        /// keeps "user".
        /// </summary>
        protected internal void RemovePropertiesNotMatching(string prefix) {
            ArrayListEnumerator keys = properties.GetKeyList();
            while (keys.HasNext()) {
                string key = (string)keys.Next();
                if (string.IsNullOrEmpty(prefix) || MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(key, prefix, 102, 78)) {
                    properties.RemoveAndReturn(key);
                }
            }
        }

        /// <summary>
        /// Closes and removes an active client.
        /// </summary>
        protected internal void CloseNativeConnection() {
            // Close errors are ignored and the reference is cleared either way, so CloseConnection
            // can always go on to the disconnect step.
            if (nativeConnection != null) {
                try {
                    nativeConnection.Close();
                }
                catch (Exception) {
                }
                nativeConnection = null;
            }
        }

        public void SetNativeConnection(ResultSetBase connection) {
            nativeConnection = connection;
        }

        /// <summary>
        /// The level is stored in context.RetryCount.
        /// </summary>
        public void SetVerbosity(int level) {
            context.RetryCount = level;
        }

        /// <summary>
        /// Setup any necessary variables and open a connection to the APIServer source.
        /// </summary>
        public virtual void OpenConnection() {
            // OpenCore does the work; this wrapper only logs and wraps. A failure is logged at
            // level 0 together with the edition (the name given to the constructor) and the
            // connection string built with encodeValues on, then rethrown as a MIRORELException
            // with code "ConnectionException". isOpen stays false because OpenCore sets it only at
            // its end.
            TextBuilder message = new TextBuilder();
            string edition = formatSettings.GetName();
            try {
                OpenCore();
            }
            catch (Exception ex) {
                message.Append("Failed to open APIServer connection. Version: [17.0.6667.0].");
                if (!string.IsNullOrEmpty(edition)) {
                    message.Append(" Edition: [" + edition + "].");
                }
                LogMessage(message.ToString(), 0);
                LogMessage("Connection String: " + BuildConnectionString(false, true), 0);
                throw new MelmeTro.MIRORELException("ConnectionException", MimeCodecException.GetExceptionText(ex));
            }
            // Success is logged at level 1 with the same version text and, when present, the
            // edition and the connection string.
            message.Append(TraceMessages.FormatMessage("Opened {0} connection. Version: {1}.", new object[] { "APIServer", "17.0.6667.0" }));
            if (!string.IsNullOrEmpty(edition)) {
                message.Append(" ").Append(TraceMessages.FormatMessage("Edition: [{0}].", new object[] { edition }));
            }
            LogMessage(message.ToString(), 1);
            LogMessage(TraceMessages.FormatMessage("Connection String: {0}", new object[] { BuildConnectionString(false, true) }), 1);
            // "ConnectOnOpen" (default false) makes open also run VerifyConnection, so a
            // connection that cannot reach its source fails here rather than on first use; that
            // failure is not caught by the handler above.
            if (GetConnectionBool("ConnectOnOpen", false)) {
                VerifyConnection();
            }
        }

        /// <summary>
        /// Close and release the connection.
        /// </summary>
        public virtual void CloseConnection() {
            // The native connection is closed first, regardless of isOpen.
            CloseNativeConnection();
            try {
                // Disconnect and reset happen only for an open connection. DisconnectDataAccess
                // logs its own failures without throwing, so ResetState still runs after a failed
                // disconnect.
                if (isOpen) {
                    DisconnectDataAccess();
                    ResetState();
                }
            }
            catch (Exception ex) {
                // An exception from ResetState is logged and rethrown as ConnectionException; in
                // that case the logger is left in place.
                LogMessage("Failed to close APIServer connection. " + StringUtil.cP(ex), 1);
                throw new MelmeTro.MIRORELException("ConnectionException", MimeCodecException.GetExceptionText(ex));
            }
            LogMessage(TraceMessages.FormatMessage("Closed {0} connection.", new object[] { "APIServer" }), 1);
            // The logger is closed only if it is a ConnectionLogger, and dropped in every case.
            if (logger != null) {
                if (logger is ConnectionLogger) {
                    ((ConnectionLogger)logger).CloseLog();
                }
                logger = null;
            }
        }

        /// <summary>
        /// Tests the connection.
        /// </summary>
        public void VerifyConnection() {
            // Asks the current data-access object to test its connection. A MIRORELException
            // passes through unchanged so its own code is kept; anything else is wrapped as
            // ConnectionException.
            EvdeFen.Sql.IDataNode node = GetDataAccess();
            try {
                ((EvdeFen.Sql.IDataAccess)node).TestConnection();
            }
            catch (MelmeTro.MIRORELException) {
                throw;
            }
            catch (Exception ex) {
                throw new MelmeTro.MIRORELException("ConnectionException", MimeCodecException.GetExceptionText(ex));
            }
        }

        /// <summary>
        /// Any failure while walking, Authorize included, is rethrown as ConnectionException; when
        /// no node qualifies, nothing happens.
        /// </summary>
        public void ReleaseDataNodes() {
            EvdeFen.Sql.IDataNode node = GetDataAccess();
            try {
                // Walks the data-access chain, the last node included, and authorizes the first
                // OAuthConnection, then stops.
                while (node != null) {
                    if ((node as EvdeFen.Sql.IDataAccess) is OAuthConnection) {
                        ((OAuthConnection)(node as EvdeFen.Sql.IDataAccess)).Authorize();
                        break;
                    }
                    node = (node as EvdeFen.Sql.IDataAccess).GetNext();
                }
            }
            catch (Exception ex) {
                throw new MelmeTro.MIRORELException("ConnectionException", MimeCodecException.GetExceptionText(ex));
            }
        }

        /// <summary>
        /// The "cachemetadata" property, defaulting to the CacheMetadataSchemas option (itself
        /// default true), enables reading catalogs from the cache after ResetCache.
        /// </summary>
        public string[] GetCatalogNames() {
            string[] catalogs = null;
            if (GetConnectionBool("cachemetadata", ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.CacheMetadataSchemas, true))) {
                cacheManager.ResetCache();
                catalogs = (string[])cacheManager.GetCatalogs();
            }
            // On a cache miss, or with caching off, the list comes from the data access only when
            // multiple catalogs are supported; otherwise it is just the current catalog. Example:
            // a single-catalog provider with catalog "EvdeFen" gives ["EvdeFen"].
            if (catalogs == null) {
                if (ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false)) {
                    try {
                        catalogs = GetDataAccess().GetCatalogs();
                    }
                    catch (Exception ex) {
                        // Errors are logged at level 1 and rethrown unchanged.
                        LogMessage(TraceMessages.FormatMessage("Error: {0}", new object[] { StringUtil.cP(ex) }), 1);
                        throw;
                    }
                }
                else {
                    catalogs = new string[] { GetCatalogName() };
                }
                // The fresh list is saved whether or not caching was enabled above.
                cacheManager.SaveCatalogs(catalogs);
            }
            return catalogs;
        }

        /// <summary>
        /// With multiple schemas supported, asks the cache (property "cachemetadataschema") and
        /// otherwise the data access; without that support it returns one SchemaInfo built for the
        /// current catalog. Errors in the multi-schema path are logged at level 1 and rethrown
        /// unchanged.
        /// </summary>
        public EvdeFen.Sql.SchemaInfo[] GetSchemas2(string catalog) {
            EvdeFen.Sql.SchemaInfo[] schemas = null;
            if (ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false)) {
                try {
                    EvdeFen.Sql.IDataNode node = GetDataAccess();
                    if (GetConnectionBool("cachemetadataschema", ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.CacheMetadataSchemas, true))) {
                        cacheManager.ResetCache();
                        schemas = cacheManager.GetSchemas(catalog);
                    }
                    if (schemas == null) {
                        schemas = ((EvdeFen.Sql.IDataAccess)node).GetSchemas(catalog);
                        if (GetConnectionBool("cachemetadataschema", ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.CacheMetadataSchemas, true))) {
                            // For a null catalog the result spans catalogs, so it is split and
                            // saved per catalog: first the distinct catalog names are gathered
                            // under a NormalizeName key, then each catalog gets the schemas whose
                            // catalog name StringUtil.ru matches with it. Example: schemas (C1,a),
                            // (C1,b), (C2,c) are saved as C1 with [a, b] and C2 with [c]. Schemas
                            // with a null catalog name are not saved.
                            if (catalog == null) {
                                TypedHashtable<string, string> catalogs = new TypedHashtable<string, string>();
                                foreach (EvdeFen.Sql.SchemaInfo schemaInfo in schemas) {
                                    string catalogName = schemaInfo.GetCatalogName();
                                    if (catalogName != null) {
                                        catalogs.Put(MelmeTro.unauth_rst.NormalizeName<string>(catalogName, 106, 60), catalogName);
                                    }
                                }
                                ArrayListEnumerator keys = catalogs.GetKeyList();
                                while (keys.HasNext()) {
                                    string catalogName = catalogs.Get2((string)keys.Next());
                                    TypedList<EvdeFen.Sql.SchemaInfo> catalogSchemas = new TypedList<EvdeFen.Sql.SchemaInfo>();
                                    foreach (EvdeFen.Sql.SchemaInfo schemaInfo in schemas) {
                                        string name = schemaInfo.GetCatalogName();
                                        if (name != null && StringUtil.ru(name, catalogName)) {
                                            catalogSchemas.Add(schemaInfo);
                                        }
                                    }
                                    cacheManager.SaveSchemas(catalogName, catalogSchemas.ToArray());
                                }
                            }
                            else {
                                // A named catalog is saved directly under that name.
                                cacheManager.SaveSchemas(catalog, schemas);
                            }
                        }
                    }
                }
                catch (Exception ex) {
                    LogMessage(TraceMessages.FormatMessage("Error: {0}", new object[] { StringUtil.cP(ex) }), 1);
                    throw;
                }
            }
            else {
                // The schema is the connection's schema only with AllowMultipleSchemas; otherwise
                // the fixed "APIServer".
                string schema = ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.AllowMultipleSchemas, false) ? GetSchemaName() : "APIServer";
                schemas = new EvdeFen.Sql.SchemaInfo[] { new EvdeFen.Sql.SchemaInfo(GetCatalogName(), schema, null) };
            }
            return schemas;
        }

        /// <summary>
        /// The cache is keyed by the caller's catalog and schema when the provider supports
        /// several, else by the connection's own. A miss runs QueryTables and saves the result
        /// under the arguments exactly as passed, nulls included.
        /// </summary>
        public virtual EvdeFen.Sql.TableInfo[] GetTables(string catalog, string schema, string table) {
            EvdeFen.Sql.TableInfo[] tables = null;
            if (GetConnectionBool("cachemetadatatable", ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.CacheMetadataTables, true))) {
                cacheManager.ResetCache();
                string catalogToCheck = null;
                string schemaToCheck = null;
                if (ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false)) {
                    catalogToCheck = catalog;
                }
                else {
                    catalogToCheck = GetCatalogName();
                }
                if (ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false)) {
                    schemaToCheck = schema;
                }
                else {
                    schemaToCheck = GetSchemaName();
                }
                tables = (EvdeFen.Sql.TableInfo[])cacheManager.GetTables(new EvdeFen.Sql.SchemaInfo(catalogToCheck, schemaToCheck, null), table, CacheObjectKind.n);
            }
            if (tables == null) {
                tables = QueryTables(catalog, schema, table);
                if (GetConnectionBool("cachemetadatatable", ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.CacheMetadataTables, true))) {
                    cacheManager.SaveTables(catalog, schema, table, tables, CacheObjectKind.n);
                }
            }
            return tables;
        }

        /// <summary>
        /// Same flow as GetTables, for views (CacheObjectKind.v) through QueryViews.
        /// </summary>
        public virtual EvdeFen.Sql.TableInfo[] GetViews(string catalog, string schema, string view) {
            EvdeFen.Sql.TableInfo[] views = null;
            if (GetConnectionBool("cachemetadatatable", ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.CacheMetadataTables, true))) {
                cacheManager.ResetCache();
                string catalogToCheck = null;
                string schemaToCheck = null;
                if (ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false)) {
                    catalogToCheck = catalog;
                }
                else {
                    catalogToCheck = GetCatalogName();
                }
                if (ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false)) {
                    schemaToCheck = schema;
                }
                else {
                    schemaToCheck = GetSchemaName();
                }
                views = cacheManager.GetTables(new EvdeFen.Sql.SchemaInfo(catalogToCheck, schemaToCheck, null), view, CacheObjectKind.v);
            }
            if (views == null) {
                views = QueryViews(catalog, schema, view);
                if (GetConnectionBool("cachemetadatatable", ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.CacheMetadataTables, true))) {
                    cacheManager.SaveTables(catalog, schema, view, views, CacheObjectKind.v);
                }
            }
            return views;
        }

        /// <summary>
        /// Returns the columns of one table, from the cache when possible. On a miss it queries the
        /// data access, regroups the rows by table when AllowListExtraColumns is set, rewrites
        /// names for casing and ReturnCatalog/ReturnSchema, caches every group under its own table
        /// name and returns the group matching tableName. An empty or unmatched result throws
        /// ConnectionException "Unable to retrieve columns"; every error is logged at level 1 and
        /// rethrown.
        /// </summary>
        public virtual EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string tableName) {
            TextBuilder message = new TextBuilder();
            message.Append(TraceMessages.FormatMessage("Executed column schema query: [{0}],", new object[] { tableName }));
            // Start reading of the clock whose difference with the end reading goes into the
            // success message.
            long start = Clock.F();
            int level = 1;
            try {
                // Locks on the object SqlCacheManager.GetSharedValue gives for this table name, so
                // callers that obtain the same object take turns checking and filling the cache.
                object tableLock = SqlCacheManager.GetSharedValue(tableName);
                lock (tableLock) {
                    bool isSystemTable = false;
                    EvdeFen.Sql.ColumnInfo[] columns = null;
                    EvdeFen.Sql.ColumnInfo[] result = null;
                    cacheManager.ResetCache();
                    // The "cachemetadatatablecolumns" property overrides the
                    // CacheMetadataTableColumns option (default true).
                    if (GetConnectionBool("cachemetadatatablecolumns", ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.CacheMetadataTableColumns, true))) {
                        columns = cacheManager.GetColumns(CreateSqlTable(catalog, schema, tableName));
                    }
                    if (columns == null) {
                        LogMessage(TraceMessages.FormatMessage("Executing column schema query: [{0}].", new object[] { tableName }), 2);
                        // An empty name never counts as a system table.
                        if (!string.IsNullOrEmpty(tableName)) {
                            isSystemTable = SqlMetadataHelper.IsSystemTable(tableName);
                        }
                        EvdeFen.Sql.IDataNode node;
                        // System tables are served by a MetadataConnection bound to this
                        // connection instead of the data-access chain, and are never written to
                        // the cache below.
                        if (isSystemTable) {
                            node = new MetadataConnection();
                            ((EvdeFen.Sql.IDataAccess)node).SetConnection(this);
                        }
                        else {
                            node = GetDataAccess();
                            // With "cachemetadata" on, the data access is wrapped in
                            // ChainedDataAccess; the same wrapping recurs in the other metadata
                            // queries.
                            if (GetConnectionBool("cachemetadata", false)) {
                                node = new ChainedDataAccess((EvdeFen.Sql.IDataConnection)this, (EvdeFen.Sql.IDataAccess)node);
                            }
                        }
                        columns = ((EvdeFen.Sql.IDataAccess)node).GetColumns(catalog, schema, tableName);
                        TypedList<EvdeFen.Sql.ColumnInfo[]> groups = new TypedList<EvdeFen.Sql.ColumnInfo[]>();
                        // The source may return columns of several tables at once. Each column
                        // goes to a group keyed by its table name (or by tableName for every
                        // column when one was requested) and is renumbered. Ordinal restarts at 0
                        // only when a new group is created. Example: columns from T1, T1, T2
                        // become T1: 0, 1 and T2: 0.
                        if (ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.AllowListExtraColumns)) {
                            TypedHashtable<string, TypedList<EvdeFen.Sql.ColumnInfo>> byTable = new TypedHashtable<string, TypedList<EvdeFen.Sql.ColumnInfo>>();
                            int ordinal = 0;
                            foreach (EvdeFen.Sql.ColumnInfo column in columns) {
                                string name = column.GetTableName();
                                if (!string.IsNullOrEmpty(tableName)) {
                                    name = tableName;
                                }
                                string key = MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 253, 202);
                                TypedList<EvdeFen.Sql.ColumnInfo> tableColumns;
                                if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(byTable, key, 117, 74)) {
                                    tableColumns = byTable.Get2(key);
                                }
                                else {
                                    tableColumns = new TypedList<EvdeFen.Sql.ColumnInfo>();
                                    byTable.Put(key, tableColumns);
                                    ordinal = 0;
                                }
                                tableColumns.Add(new EvdeFen.Sql.ColumnInfo(ordinal++, column));
                            }
                            ArrayListEnumerator keys = byTable.GetKeyList();
                            while (keys.HasNext()) {
                                TypedList<EvdeFen.Sql.ColumnInfo> tableColumns = byTable.Get2((string)keys.Next());
                                groups.Add(tableColumns.ToArray());
                            }
                        }
                        else {
                            // Without AllowListExtraColumns the whole array is one group and keeps
                            // its original ordinals.
                            groups.Add(columns);
                        }
                        TypedEnumerator<EvdeFen.Sql.ColumnInfo[]> groupEnum = groups.GetTypedEnumerator();
                        try {
                            while (groupEnum.MoveNext()) {
                                EvdeFen.Sql.ColumnInfo[] tableColumns = groupEnum.Current;
                                // Rebuilt only when a rule changes something: upper-case
                                // identifiers, or dropping the catalog or schema. Each column is
                                // copied with catalog and/or schema set to null and names
                                // normalized; every other attribute is copied unchanged.
                                bool upperCase = UsesUpperCaseIdentifiers();
                                bool returnCatalog = GetConnectionBool("ReturnCatalog", true);
                                bool returnSchema = GetConnectionBool("ReturnSchema", true);
                                if (!(!upperCase && returnCatalog && returnSchema)) {
                                    TypedList<EvdeFen.Sql.ColumnInfo> rebuilt = new TypedList<EvdeFen.Sql.ColumnInfo>();
                                    foreach (EvdeFen.Sql.ColumnInfo info in tableColumns) {
                                        string catalogValue = info.GetCatalogName();
                                        string schemaValue = info.GetSchemaName();
                                        string tableNameValue = info.GetTableName();
                                        string name = info.GetColumnName();
                                        if (!returnCatalog) {
                                            catalogValue = null;
                                        }
                                        if (!returnSchema) {
                                            schemaValue = null;
                                        }
                                        if (upperCase) {
                                            catalogValue = NormalizeIdentifier(catalogValue);
                                            schemaValue = NormalizeIdentifier(schemaValue);
                                            tableNameValue = NormalizeIdentifier(tableNameValue);
                                            name = NormalizeIdentifier(name);
                                        }
                                        EvdeFen.Sql.ColumnInfo copy = new EvdeFen.Sql.ColumnInfo(info.GetOrdinal(), info.GetId(), catalogValue, schemaValue, tableNameValue, name, info.GetDataType(), info.GetColumnSize(), info.GetPrecision(), info.GetScale(), info.GetDataTypeName(), info.GetIsDbGenerated(), info.GetIsOwnedByDB(), info.GetIsHidden(), info.GetIsNullable(), info.GetIsReadonly(), info.GetIsKey(), info.GetIsAutoIncrement(), info.GetDescription(), info.GetReference(), info.GetExtraInfo());
                                        rebuilt.Add(copy);
                                    }
                                    tableColumns = rebuilt.ToArrayOf(typeof(EvdeFen.Sql.ColumnInfo));
                                }
                                // The group's table name comes from its first column, falling back
                                // to tableName; the InternalTableName extra info lets a group
                                // match a request by its internal name.
                                string tableValue = null;
                                string internalName = null;
                                if (tableColumns.Length > 0) {
                                    tableValue = tableColumns[0].GetTableName();
                                    internalName = tableColumns[0].GetExtraInfo("InternalTableName");
                                }
                                if (string.IsNullOrEmpty(tableValue)) {
                                    tableValue = tableName;
                                }
                                // Only the first matching group is returned, and a match on
                                // InternalTableName is tried before the table name. With tableName
                                // null no group is chosen and the call ends in the error below.
                                if (result == null && tableName != null) {
                                    if (StringUtil.ru(internalName, tableName)) {
                                        tableValue = tableColumns[0].GetTableName();
                                        result = tableColumns;
                                    }
                                    else if (StringUtil.ru(tableValue, tableName)) {
                                        result = tableColumns;
                                    }
                                }
                                // Every group, not only the returned one, is cached under its own
                                // table name unless an entry already exists, so one query can fill
                                // the cache for several tables.
                                if (!isSystemTable && GetConnectionBool("cachemetadatatablecolumns", ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.CacheMetadataTableColumns, true))) {
                                    if (cacheManager.GetColumns(CreateSqlTable(catalog, schema, tableValue)) == null) {
                                        cacheManager.SaveColumns(CreateSqlTable(catalog, schema, tableValue), tableColumns);
                                    }
                                }
                            }
                        }
                        finally {
                            if (groupEnum is IDisposable) {
                                ((IDisposable)groupEnum).Dispose();
                            }
                        }
                    }
                    else {
                        // Cache hit: logged at level 4 instead of 1, both here and in the success
                        // message.
                        result = columns;
                        level = 4;
                        LogMessage(TraceMessages.FormatMessage("Executing column schema query: [{0}].", new object[] { tableName }), level);
                    }
                    // Also reached when tableName named a table whose group was not among the
                    // results.
                    if (result == null || result.Length <= 0) {
                        throw ErrorFactory2.Y("ConnectionException", "Unable to retrieve columns for table [{0}].", new object[] { tableName });
                    }
                    long end = Clock.F();
                    // The count written is of the rows fetched, which can exceed the returned
                    // group when several tables came back.
                    message.Append(" ").Append(TraceMessages.FormatMessage("Success: {0} results ({1} ms).", new object[] { columns.Length, end - start }));
                    LogMessage(message.ToString(), level);
                    return result;
                }
            }
            catch (Exception ex) {
                // Errors are logged at level 1 and rethrown unchanged.
                message.Append(" ").Append(TraceMessages.FormatMessage("Error: {0}", new object[] { StringUtil.cP(ex) }));
                LogMessage(message.ToString(), 1);
                throw;
            }
        }

        /// <summary>
        /// Returns index rows for one table: entries built from primary-key columns first, then the
        /// source's indexes on other columns. It holds the static SyncLock throughout, so index
        /// lookups of all connections run one at a time. Results are renamed like columns and
        /// cached when absent; errors are logged at level 1 and rethrown.
        /// </summary>
        public virtual EvdeFen.Sql.IndexInfo[] GetIndexInfos(string catalog, string schema, string tableName) {
            TextBuilder message = new TextBuilder();
            message.Append(TraceMessages.FormatMessage("Executed indexes schema query: [{0}],", new object[] { tableName }));
            long start = Clock.F();
            try {
                lock (SyncLock) {
                    EvdeFen.Sql.IndexInfo[] indexes = null;
                    if (GetConnectionBool("cachemetadataindex", ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.CacheMetadataIndex, true))) {
                        cacheManager.ResetCache();
                        indexes = cacheManager.GetIndexes(CreateSqlTable(catalog, schema, tableName));
                    }
                    if (indexes == null) {
                        TypedList<string> keyColumns = new TypedList<string>();
                        TypedList<EvdeFen.Sql.IndexInfo> list = new TypedList<EvdeFen.Sql.IndexInfo>();
                        // FindPrimaryKeys also returns columns with a reference; only those
                        // flagged as keys produce entries here.
                        ColumnCollection primaryKeys = FindPrimaryKeys(catalog, schema, tableName);
                        int ordinal = 0;
                        TypedEnumerator<EvdeFen.Sql.ColumnInfo> keyEnum = ((LookupCollection<EvdeFen.Sql.ColumnInfo>)primaryKeys).GetItemList().GetTypedEnumerator();
                        try {
                            while (keyEnum.MoveNext()) {
                                EvdeFen.Sql.ColumnInfo column = keyEnum.Current;
                                if (column.GetIsKey()) {
                                    // Each key column becomes a unique primary entry named after
                                    // the NormalizeName form of its table plus "_PRIMARYKEY",
                                    // numbered from 1 by pre-increment. Example: keys Id and Code
                                    // on Orders give two rows under the same name with ordinals 1
                                    // and 2.
                                    EvdeFen.Sql.IndexInfo item = new EvdeFen.Sql.IndexInfo(column.GetCatalogName(), column.GetSchemaName(), column.GetTableName(), MelmeTro.unauth_rst.NormalizeName<string>(column.GetTableName(), 893, 811) + "_PRIMARYKEY", column.GetColumnName(), true, true, 3, "A", ++ordinal, null);
                                    keyColumns.Add(MelmeTro.includes.infoModal_rst.GetPathPart<string>(column.GetColumnName(), 705, 758));
                                    list.Add(item);
                                }
                            }
                        }
                        finally {
                            if (keyEnum is IDisposable) {
                                ((IDisposable)keyEnum).Dispose();
                            }
                        }
                        EvdeFen.Sql.IDataNode node = GetDataAccess();
                        if (GetConnectionBool("cachemetadata", false)) {
                            node = new ChainedDataAccess((EvdeFen.Sql.IDataConnection)this, (EvdeFen.Sql.IDataAccess)node);
                        }
                        // Indexes from the source are added only when their column is not already
                        // a key column, so a key is not listed twice. A BridgeException from the
                        // source is ignored, leaving just the key entries.
                        try {
                            EvdeFen.Sql.IndexInfo[] found = ((EvdeFen.Sql.IDataAccess)node).GetIndexes(catalog, schema, tableName);
                            for (int i = 0; i < found.Length; i++) {
                                EvdeFen.Sql.IndexInfo index = found[i];
                                if (!keyColumns.Contains(MelmeTro.includes.infoModal_rst.GetPathPart<string>(index.GetColumnName(), 550, 529))) {
                                    list.Add(index);
                                }
                            }
                        }
                        catch (BridgeException) {
                        }
                        indexes = list.ToArrayOf(typeof(EvdeFen.Sql.IndexInfo));
                        bool upperCase = UsesUpperCaseIdentifiers();
                        bool returnCatalog = GetConnectionBool("ReturnCatalog", true);
                        bool returnSchema = GetConnectionBool("ReturnSchema", true);
                        // Same rebuild rule as for columns: it applies when UpperCaseIdentifiers
                        // is on or the catalog or schema is suppressed.
                        if (!(!upperCase && returnCatalog && returnSchema)) {
                            TypedList<EvdeFen.Sql.IndexInfo> rebuilt = new TypedList<EvdeFen.Sql.IndexInfo>();
                            for (int i = 0; i < indexes.Length; i++) {
                                EvdeFen.Sql.IndexInfo index = indexes[i];
                                string catalogValue = index.GetCatalogName();
                                string schemaValue = index.GetSchemaName();
                                string tableNameValue = index.GetTableName();
                                string name = index.GetColumnName();
                                if (!returnCatalog) {
                                    catalogValue = null;
                                }
                                if (!returnSchema) {
                                    schemaValue = null;
                                }
                                if (upperCase) {
                                    catalogValue = NormalizeIdentifier(catalogValue);
                                    schemaValue = NormalizeIdentifier(schemaValue);
                                    tableNameValue = NormalizeIdentifier(tableNameValue);
                                    name = NormalizeIdentifier(name);
                                }
                                EvdeFen.Sql.IndexInfo copy = new EvdeFen.Sql.IndexInfo(catalogValue, schemaValue, tableNameValue, name, name, index.GetIsprimary(), index.GetIsUnique(), index.GetType(), index.GetExtraInfo(""), index.GetOrdinal(), null);
                                rebuilt.Add(copy);
                            }
                            indexes = rebuilt.ToArrayOf(typeof(EvdeFen.Sql.IndexInfo));
                        }
                        // Saved only if the cache has nothing for the table yet.
                        if (GetConnectionBool("cachemetadataindex", ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.CacheMetadataIndex, true))) {
                            if (cacheManager.GetIndexes(CreateSqlTable(catalog, schema, tableName)) == null) {
                                cacheManager.SaveIndexes(CreateSqlTable(catalog, schema, tableName), indexes);
                            }
                        }
                    }
                    long end = Clock.F();
                    message.Append(" ").Append(TraceMessages.FormatMessage("Success: {0} results ({1} ms).", new object[] { indexes.Length, end - start }));
                    LogMessage(message.ToString(), 1);
                    return indexes;
                }
            }
            catch (Exception ex) {
                message.Append(" ").Append(TraceMessages.FormatMessage("Error: {0}", new object[] { StringUtil.cP(ex) }));
                LogMessage(message.ToString(), 1);
                throw;
            }
        }

        /// <summary>
        /// Delegates straight to QueryProcedures, which does its own caching and renaming.
        /// </summary>
        public virtual EvdeFen.Sql.SpInfo[] GetProcedures(string catalog, string schema, string procedureName) {
            return QueryProcedures(catalog, schema, procedureName);
        }

        /// <summary>
        /// Same shape as GetIndexInfos: a lock on SyncLock, a cache check under
        /// "cachemetadataprocedureparameters", the data-access query, renaming, saving when absent
        /// and logging at level 1.
        /// </summary>
        public virtual EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedureName) {
            TextBuilder message = new TextBuilder();
            message.Append(TraceMessages.FormatMessage("Executed procedure parameters schema query: [{0}].", new object[] { procedureName }));
            long start = Clock.F();
            try {
                lock (SyncLock) {
                    EvdeFen.Sql.SpParameterInfo[] parameters = null;
                    if (GetConnectionBool("cachemetadataprocedureparameters", ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.CacheMetadataProcedureParameters, true))) {
                        cacheManager.ResetCache();
                        parameters = cacheManager.GetProcedureParameters(CreateSqlTable(catalog, schema, procedureName));
                    }
                    if (parameters == null) {
                        EvdeFen.Sql.IDataNode node = GetDataAccess();
                        if (GetConnectionBool("cachemetadata", false)) {
                            node = new ChainedDataAccess((EvdeFen.Sql.IDataConnection)this, (EvdeFen.Sql.IDataAccess)node);
                        }
                        TypedList<EvdeFen.Sql.SpParameterInfo> rebuilt = new TypedList<EvdeFen.Sql.SpParameterInfo>();
                        parameters = ((EvdeFen.Sql.IDataAccess)node).GetProcedureParameters(catalog, schema, procedureName);
                        bool upperCase = UsesUpperCaseIdentifiers();
                        bool returnCatalog = GetConnectionBool("ReturnCatalog", true);
                        bool returnSchema = GetConnectionBool("ReturnSchema", true);
                        if (!(!upperCase && returnCatalog && returnSchema)) {
                            for (int i = 0; i < parameters.Length; i++) {
                                EvdeFen.Sql.SpParameterInfo info = parameters[i];
                                string catalogValue = info.GetCatalogName();
                                string schemaValue = info.GetSchemaName();
                                string procValue = info.GetProcedureName();
                                string name = info.GetParameterName();
                                if (!returnCatalog) {
                                    catalogValue = null;
                                }
                                if (!returnSchema) {
                                    schemaValue = null;
                                }
                                if (upperCase) {
                                    catalogValue = NormalizeIdentifier(catalogValue);
                                    schemaValue = NormalizeIdentifier(schemaValue);
                                    procValue = NormalizeIdentifier(procValue);
                                    name = NormalizeIdentifier(name);
                                }
                                EvdeFen.Sql.SpParameterInfo copy = new EvdeFen.Sql.SpParameterInfo(info.GetOrdinal(), info.GetId(), NormalizeIdentifier(catalogValue), schemaValue, procValue, name, info.GetParamType(), info.GetDataType(), info.GetColumnSize(), info.GetPrecision(), info.GetScale(), info.GetIsNullable(), info.GetDataTypeName(), info.GetDescription(), info.GetExtraInfo());
                                rebuilt.Add(copy);
                            }
                            parameters = rebuilt.ToArrayOf(typeof(EvdeFen.Sql.SpParameterInfo));
                        }
                        if (GetConnectionBool("cachemetadataprocedureparameters", ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.CacheMetadataProcedureParameters, true))) {
                            if (cacheManager.GetProcedureParameters(CreateSqlTable(catalog, schema, procedureName)) == null) {
                                cacheManager.SaveProcedureParameters(CreateSqlTable(catalog, schema, procedureName), parameters);
                            }
                        }
                    }
                    long end = Clock.F();
                    message.Append(" ").Append(TraceMessages.FormatMessage("Success: {0} results ({1} ms).", new object[] { parameters.Length, end - start }));
                    LogMessage(message.ToString(), 1);
                    return parameters;
                }
            }
            catch (Exception ex) {
                message.Append(" ").Append(TraceMessages.FormatMessage("Error: {0}", new object[] { StringUtil.cP(ex) }));
                LogMessage(message.ToString(), 1);
                throw;
            }
        }

        /// <summary>
        /// The four Find wrappers below differ only in object kind (n for tables, v for views) and
        /// whether hidden entries are kept.
        /// </summary>
        public TableInfoCollection FindTables(string catalog, string schema, string table) {
            return FilterTableSet(catalog, schema, table, CacheObjectKind.n, false);
        }

        public TableInfoCollection FindTablesFiltered(string catalog, string schema, string table, bool includeHidden) {
            return FilterTableSet(catalog, schema, table, CacheObjectKind.n, includeHidden);
        }

        public TableInfoCollection FindViews(string catalog, string schema, string view) {
            return FilterTableSet(catalog, schema, view, CacheObjectKind.v, false);
        }

        public TableInfoCollection FindViewsFiltered(string catalog, string schema, string view, bool includeHidden) {
            return FilterTableSet(catalog, schema, view, CacheObjectKind.v, includeHidden);
        }

        public AuthResult FindProcedures(string catalog, string schema, string procedureName) {
            return LoadProcedures(catalog, schema, procedureName, true);
        }

        /// <summary>
        /// A named procedure is looked up directly; errors become ConnectionException.
        /// </summary>
        public IParameterRows FindProcedureParameters(string catalog, string schema, string procedureName) {
            if (!string.IsNullOrEmpty(procedureName)) {
                try {
                    return LoadProcedureParameters(catalog, schema, procedureName, true);
                }
                catch (Exception ex) {
                    throw new MelmeTro.MIRORELException("ConnectionException", MimeCodecException.GetExceptionText(ex));
                }
            }
            // With no name, every procedure is listed and this method is called again for each
            // one, merging their parameter rows.
            AuthResult procedures = FindProcedures(catalog, schema, null);
            IParameterRows parameters = new IParameterRows();
            for (int num = 0; num < procedures.B(); num++) {
                string procedureCatalog = procedures.J(num);
                string procedureSchema = procedures.e(num);
                string name = procedures.g(num);
                IParameterRows other = FindProcedureParameters(procedureCatalog, procedureSchema, name);
                parameters.MergeFrom(other);
            }
            return parameters;
        }

        public ColumnInfoCollection FindColumns(string catalog, string schema, string table) {
            return FindColumnsFiltered(catalog, schema, table, true);
        }

        /// <summary>
        /// An empty or marker-only name means every table and view. Otherwise LoadColumns runs with
        /// unfiltered false, so hidden columns are always dropped and pseudo columns are kept only
        /// when includePseudoColumns is true.
        /// </summary>
        public ColumnInfoCollection FindColumnsFiltered(string catalog, string schema, string table, bool includePseudoColumns) {
            // Null becomes "" so StripTableMarkers always gets a string.
            table = table != null ? table : "";
            string tableName = SqlMetadataHelper.StripTableMarkers(table);
            if (!string.IsNullOrEmpty(tableName)) {
                try {
                    return LoadColumns(catalog, schema, tableName, false, includePseudoColumns);
                }
                catch (Exception ex) {
                    throw new MelmeTro.MIRORELException("ConnectionException", MimeCodecException.GetExceptionText(ex));
                }
            }
            // Tables and views in scope are merged and each is loaded in turn by a recursive call,
            // which then takes the named path.
            TableInfoCollection tables = new TableInfoCollection();
            tables.MergeFrom(FindTables(catalog, schema, null));
            tables.MergeFrom(FindViews(catalog, schema, null));
            ColumnInfoCollection columns = new ColumnInfoCollection();
            for (int num = 0; num < tables.Count(); num++) {
                string tableCatalog = tables.GetCatalogNameByIndex(num);
                string tableSchema = tables.GetSchemaNameByIndex(num);
                string name = tables.GetTableNameByIndex(num);
                ColumnInfoCollection tableColumns = FindColumnsFiltered(tableCatalog, tableSchema, name, includePseudoColumns);
                columns.MergeFrom(tableColumns);
            }
            return columns;
        }

        /// <summary>
        /// For a named table GetIndexInfos is used; with no name each table, views excluded, is
        /// visited recursively. The collection is sorted before returning, at every level of the
        /// recursion.
        /// </summary>
        public IndexInfoCollection FindIndexes(string catalog, string schema, string table) {
            table = table != null ? table : "";
            string tableName = SqlMetadataHelper.StripTableMarkers(table);
            IndexInfoCollection indexes = new IndexInfoCollection();
            if (!string.IsNullOrEmpty(tableName)) {
                try {
                    EvdeFen.Sql.IndexInfo[] found = GetIndexInfos(catalog, schema, tableName);
                    indexes = new IndexInfoCollection(found);
                }
                catch (Exception ex) {
                    throw new MelmeTro.MIRORELException("ConnectionException", MimeCodecException.GetExceptionText(ex));
                }
            }
            else {
                TableInfoCollection tables = new TableInfoCollection();
                tables.MergeFrom(FindTables(catalog, schema, null));
                for (int num = 0; num < tables.Count(); num++) {
                    string tableCatalog = tables.GetCatalogNameByIndex(num);
                    string tableSchema = tables.GetSchemaNameByIndex(num);
                    string name = tables.GetTableNameByIndex(num);
                    IndexInfoCollection tableIndexes = FindIndexes(tableCatalog, tableSchema, name);
                    indexes.MergeFrom(tableIndexes);
                }
            }
            indexes.Sort();
            return indexes;
        }

        /// <summary>
        /// Collects key columns and columns that carry a reference. A reference must be qualified:
        /// "Customers.Id" is accepted while "Customers" throws ConnectionException, even for a
        /// column that is also a key.
        /// </summary>
        public ColumnCollection FindPrimaryKeys(string catalog, string schema, string table) {
            ColumnInfoCollection columns = FindColumns(catalog, schema, table);
            TypedList<EvdeFen.Sql.ColumnInfo> list = new TypedList<EvdeFen.Sql.ColumnInfo>();
            for (int i = 0; i < columns.Count(); i++) {
                EvdeFen.Sql.ColumnInfo column = columns.ColumnAt(i);
                bool isKey = column.GetIsKey();
                string reference = column.GetReference();
                bool hasReference = !string.IsNullOrEmpty(reference);
                if (hasReference && reference.IndexOf('.') == -1) {
                    throw ErrorFactory2.Y("ConnectionException", "Reference [{0}] does not contain table name and column name.", new object[] { reference });
                }
                if (isKey || hasReference) {
                    list.Add(column);
                }
            }
            return new ColumnCollection(list.ToArrayOf(typeof(EvdeFen.Sql.ColumnInfo)));
        }

        /// <summary>
        /// Returns bulkRowsStore when one is set, otherwise a new BulkRowsStore for this
        /// connection.
        /// </summary>
        public BulkRowsStore GetQueryBuilder() {
            BulkRowsStore store;
            if (bulkRowsStore == null) {
                store = new BulkRowsStore(this);
            }
            else {
                store = bulkRowsStore;
            }
            return store;
        }

        /// <summary>
        /// Builds the option table for the cache database and asks the factory for an access
        /// object. The provider and connection string come from SqlCacheManager and are required:
        /// an empty value throws CacheException. createNew picks Create, otherwise Acquire.
        /// </summary>
        public EvdeFen.Sql.IDataAccess CreateCacheDataAccess(bool createNew) {
            // Created on first use with the logger current at that moment; ResetState drops it.
            if (contextFactory == null) {
                contextFactory = new dbops.RealDbDataContextFactory(logger);
            }
            string provider = GetSchemaCache().GetCacheProvider();
            if (string.IsNullOrEmpty(provider)) {
                throw ErrorFactory2.Y("CacheException", "No driver for the cache database was configured. Set this with the CacheDriver property.", new object[0]);
            }
            string connectionString = GetSchemaCache().GetCacheConnectionString();
            if (string.IsNullOrEmpty(connectionString)) {
                throw ErrorFactory2.Y("CacheException", "The connection string to the cache was not configured. Set this with the CacheConnection property.", new object[0]);
            }
            // SetCacheOption removes a key when its value is null, so properties that were never
            // set leave no entry.
            ObjectHashtable options = new ObjectHashtable();
            CacheConfig config = GetSchemaOptions();
            SetCacheOption(options, "convertdatetimetogmt", GetConnectionProperty("convertdatetimetogmt"));
            SetCacheOption(options, "DateTimeStringFormat", GetConnectionProperty("DateTimeStringFormat"));
            SetCacheOption(options, "BooleanAsBit", GetConnectionProperty("BooleanAsBit"));
            SetCacheOption(options, "QueryPassthrough", GetConnectionProperty(ConnectionOptions4.QueryPassthroughSetting));
            SetCacheOption(options, "ignoretypeerrors", GetConnectionProperty("ignoretypeerrors"));
            SetCacheOption(options, "providername", provider);
            SetCacheOption(options, "connectionstring", connectionString);
            SetCacheOption(options, "commandtimeout", GetConnectionProperty("cachecommandtimeout"));
            // Numbers and booleans from CacheConfig are turned into text by concatenating with "".
            // The identifier-case options are passed only when CacheConfig marks them as set.
            SetCacheOption(options, "TableNameMaxSize", string.Concat((object)config.ColumnNameMaxLength, ""));
            SetCacheOption(options, "ReplaceInvalidDatesWithNull", string.Concat((object)config.ReplaceInvalidDatesEnabled, ""));
            SetCacheOption(options, "BytesPerCharacter", string.Concat((object)config.CharacterWidth, ""));
            if (config.LowerCaseIdentifiersSet) {
                SetCacheOption(options, "StoresLowerCaseIdentifiers", string.Concat((object)config.StoresLowerCaseIdentifiersEnabled, ""));
            }
            if (config.UpperCaseIdentifiersSet) {
                SetCacheOption(options, "StoresUpperCaseIdentifiers", string.Concat((object)config.StoresUpperCaseIdentifiersEnabled, ""));
            }
            SetCacheOption(options, "schema", GetConnectionProperty("cacheschema"));
            EvdeFen.Sql.IDataNode node;
            if (createNew) {
                node = contextFactory.Create(provider, options);
            }
            else {
                node = contextFactory.Acquire(provider, options);
            }
            return (EvdeFen.Sql.IDataAccess)node;
        }

        /// <summary>
        /// A null statement yields an empty table; otherwise CollectColumns fills it, keyed by the
        /// GetPathPart form of each table name.
        /// </summary>
        public TypedHashtable<string, ColumnInfoCollection> CollectStatementColumns(EvdeFen.Sql.SqlStatement statement) {
            TypedHashtable<string, ColumnInfoCollection> tables;
            if (statement != null) {
                tables = new TypedHashtable<string, ColumnInfoCollection>();
                CollectColumns(statement, tables);
            }
            else {
                tables = new TypedHashtable<string, ColumnInfoCollection>();
            }
            return tables;
        }

        public ResultSetWrapper GetActiveSession() {
            return activeSession;
        }

        public void ClearActiveSession() {
            activeSession = null;
        }

        /// <summary>
        /// Before open every property can be set; once open, only names starting with "_" (or a
        /// null name) are stored and other calls are ignored without error. Example: after open,
        /// "Timeout" is ignored while "_flag" is stored.
        /// </summary>
        public void SetConnectionProperty(string name, string value) {
            if (!IsConnected() || name == null || MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(name, "_", 756, 732)) {
                StoreConnectionProperty(name, value);
            }
        }

        /// <summary>
        /// A MIRORELException while reading or converting the property gives defaultValue.
        /// </summary>
        public bool GetConnectionBool(string name, bool defaultValue) {
            try {
                return StringUtil.rg(GetConnectionProperty(name), defaultValue);
            }
            catch (MelmeTro.MIRORELException) {
                return defaultValue;
            }
        }

        /// <summary>
        /// Same as GetConnectionBool, for integers.
        /// </summary>
        public int GetConnectionInt(string name, int defaultValue) {
            try {
                return StringUtil.rW(GetConnectionProperty(name), defaultValue);
            }
            catch (MelmeTro.MIRORELException) {
                return defaultValue;
            }
        }

        public void SetTracing(bool enabled) {
            tracing = enabled;
        }

        public bool IsTracing() {
            return tracing;
        }

        /// <summary>
        /// Stored in context.SecondOption; LogMessage forwards messages to it by level.
        /// </summary>
        public void SetMessageSink(ConnectionOptions3 sink) {
            context.SecondOption = sink;
        }

        public void SetLogEventSink(ILogSource source) {
            logSource = source;
        }

        /// <summary>
        /// Sends the message to two places. The logger, if any, gets every message with its level,
        /// prefixed by the connection id. The sink gets it only when level is -1 or not above
        /// GetVerbosity. Example: verbosity 1 forwards levels 0 and 1 and drops 2, 3 and 4. Every
        /// exception is swallowed, so logging errors never reach the caller.
        /// </summary>
        public void LogMessage(string message, int level) {
            try {
                EvdeFen.Sql.ILogger log = GetLogger();
                if (log != null) {
                    log.Log(level, "", "[Connection: {0}]\t{1}", new string[] { connectionId, message });
                }
                if (context.SecondOption != null) {
                    if (level != -1 && level > GetVerbosity()) {
                        return;
                    }
                    context.SecondOption.LogDebug(message);
                }
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// This and the transaction methods below fetch the current data access and rethrow any
        /// failure as ConnectionException.
        /// </summary>
        public bool ReadAutoCommit() {
            EvdeFen.Sql.IDataAccess dataAccess = GetDataAccess();
            try {
                return dataAccess.GetAutoCommit();
            }
            catch (Exception ex) {
                throw new MelmeTro.MIRORELException("ConnectionException", MimeCodecException.GetExceptionText(ex));
            }
        }

        public void ApplyAutoCommit(bool autoCommit) {
            EvdeFen.Sql.IDataAccess dataAccess = GetDataAccess();
            try {
                dataAccess.SetAutoCommit(autoCommit);
            }
            catch (Exception ex) {
                throw new MelmeTro.MIRORELException("ConnectionException", MimeCodecException.GetExceptionText(ex));
            }
        }

        public void StartTransaction() {
            EvdeFen.Sql.IDataAccess dataAccess = GetDataAccess();
            try {
                dataAccess.BeginTransaction();
            }
            catch (Exception ex) {
                throw new MelmeTro.MIRORELException("ConnectionException", MimeCodecException.GetExceptionText(ex));
            }
        }

        public void CommitPendingTransaction() {
            EvdeFen.Sql.IDataAccess dataAccess = GetDataAccess();
            try {
                dataAccess.CommitTransaction();
            }
            catch (Exception ex) {
                throw new MelmeTro.MIRORELException("ConnectionException", MimeCodecException.GetExceptionText(ex));
            }
        }

        public void RollbackPendingTransaction() {
            EvdeFen.Sql.IDataAccess dataAccess = GetDataAccess();
            try {
                dataAccess.RollbackTransaction();
            }
            catch (Exception ex) {
                throw new MelmeTro.MIRORELException("ConnectionException", MimeCodecException.GetExceptionText(ex));
            }
        }

        public void SetTransactionIsolation(int level) {
            EvdeFen.Sql.IDataNode node = GetDataAccess();
            try {
                ((EvdeFen.Sql.IDataAccess)node).SetIsolationLevel(level);
            }
            catch (Exception ex) {
                throw new MelmeTro.MIRORELException("ConnectionException", MimeCodecException.GetExceptionText(ex));
            }
        }

        /// <summary>
        /// True when the QueryPassthrough property is set or the ParseSql option is off.
        /// </summary>
        public bool IsPassthroughQuery() {
            bool passthrough = GetConnectionBool(ConnectionOptions4.QueryPassthroughSetting, false);
            bool result;
            if (!passthrough) {
                passthrough = !ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.ParseSql, true);
            }
            result = passthrough;
            return result;
        }

        public FormatSettings GetSettings() {
            return formatSettings;
        }

        /// <summary>
        /// Created lazily and kept in context.DataAccess until ResetState. A creation failure is
        /// logged at level 1 and null is returned; the next call tries again because nothing was
        /// stored.
        /// </summary>
        public virtual EvdeFen.Sql.IDataAccess GetDataAccess() {
            if (context.DataAccess == null) {
                try {
                    context.DataAccess = CreateDefaultDataAccess();
                }
                catch (Exception ex) {
                    LogMessage(StringUtil.cP(ex), 1);
                }
            }
            return context.DataAccess;
        }

        /// <summary>
        /// The "supportenhancedsql" property picks the EnhancedQuery options; otherwise Default.
        /// </summary>
        public virtual EvdeFen.Sql.IDataAccess CreateDefaultDataAccess() {
            EvdeFen.Sql.DataAccessOptions options;
            if (GetConnectionBool("supportenhancedsql", false)) {
                options = EvdeFen.Sql.DataAccessOptions.EnhancedQuery;
            }
            else {
                options = EvdeFen.Sql.DataAccessOptions.Default;
            }
            return CreateDataAccess(options);
        }

        /// <summary>
        /// CacheQuery options, compared by reference, always yield a SqlDataAccess. Other options
        /// get the settings' target type when one is set and go to ConfigReader.K; a failure there
        /// is logged at level 0 and leaves null. Whatever comes back is bound to this connection if
        /// it implements IDataAccess, and anything else comes out as null.
        /// </summary>
        public EvdeFen.Sql.IDataAccess CreateDataAccess(EvdeFen.Sql.DataAccessOptions options) {
            object dataAccess = null;
            if (ReferenceEquals(options, EvdeFen.Sql.DataAccessOptions.CacheQuery)) {
                dataAccess = new SqlDataAccess(this, null);
            }
            else {
                Type targetType = GetSettings().GetTargetType();
                if (targetType != null) {
                    options = new EvdeFen.Sql.DataAccessOptions(options.OptionType, targetType);
                }
                try {
                    dataAccess = ConfigReader.K(options);
                }
                catch (Exception ex) {
                    LogMessage(StringUtil.cP(ex), 0);
                }
            }
            if (dataAccess is EvdeFen.Sql.IDataAccess) {
                ((EvdeFen.Sql.IDataAccess)dataAccess).SetConnection(this);
            }
            return dataAccess as EvdeFen.Sql.IDataAccess;
        }

        /// <summary>
        /// Uses the single-argument ChainedDataAccess constructor, while the metadata queries also
        /// pass the connection.
        /// </summary>
        public EvdeFen.Sql.IDataAccess WrapWithMetadataCache(EvdeFen.Sql.IDataAccess dataAccess) {
            EvdeFen.Sql.IDataNode node;
            if (GetConnectionBool("cachemetadata", false)) {
                node = new ChainedDataAccess(dataAccess);
            }
            else {
                node = dataAccess;
            }
            return (EvdeFen.Sql.IDataAccess)node;
        }

        /// <summary>
        /// context.ThirdOption holds the FormulaFactory set in the constructor; the cast gives null
        /// if it does not implement IFunctionResolver.
        /// </summary>
        public EvdeFen.Sql.IFunctionResolver GetFunctionResolver() {
            object resolver = context.ThirdOption;
            return resolver as EvdeFen.Sql.IFunctionResolver;
        }

        public EvdeFen.Sql.ILogger GetLogger() {
            return logger;
        }

        public void SetLogger(EvdeFen.Sql.ILogger newLogger) {
            logger = newLogger;
        }

        /// <summary>
        /// Registration and lookup both go to the FormulaFactory in context.ThirdOption.
        /// </summary>
        public void RegisterFunction(EvdeFen.Sql.IFunction function) {
            context.ThirdOption.i(function);
        }

        public EvdeFen.Sql.IFunction ResolveFunction(string name) {
            return context.ThirdOption.ResolveFunction(name);
        }

        /// <summary>
        /// Starts from the QueryEvaluation option passed through DefaultQueryEvaluation.tN; a null
        /// result falls back to a new DefaultQueryEvaluation. Either way it is bound to this
        /// connection before it is returned.
        /// </summary>
        public EvdeFen.Sql.IQueryEvaluation GetQueryEvaluation() {
            object evaluation = DefaultQueryEvaluation.tN((EvdeFen.Sql.IQueryEvaluation)ConfigReader.i.GetConfigAsObject(EvdeFen.Sql.DbOptions.QueryEvaluation));
            if ((EvdeFen.Sql.IQueryEvaluation)evaluation == null) {
                evaluation = new DefaultQueryEvaluation();
            }
            ((EvdeFen.Sql.IQueryEvaluation)evaluation).SetConnection(this);
            return evaluation as EvdeFen.Sql.IQueryEvaluation;
        }

        /// <summary>
        /// context.FirstOption holds the update log.
        /// </summary>
        public ConnectionSettings2 GetUpdateLog() {
            return context.FirstOption;
        }

        public void SetUpdateLog(ConnectionSettings2 updateLog) {
            context.FirstOption = updateLog;
        }

        internal SqlCacheManager GetSchemaCache() {
            return cacheManager;
        }

        /// <summary>
        /// The SQLite rebuild options are the default. Only when both IdentifierOpenQuote and
        /// IdentifierCloseQuote are configured does a custom set replace them, with the quote
        /// pattern built around "{0}". Example: "[" and "]" give "[{0}]".
        /// </summary>
        internal EvdeFen.Sql.RebuildOptions GetRebuildOptions() {
            EvdeFen.Sql.RebuildOptions options = EvdeFen.Sql.RebuildOptions.SQLite;
            string openQuote = ConfigReader.i.GetConfigAsString(EvdeFen.Sql.DbOptions.IdentifierOpenQuote, (string)null);
            string closeQuote = ConfigReader.i.GetConfigAsString(EvdeFen.Sql.DbOptions.IdentifierCloseQuote, (string)null);
            if (openQuote != null && closeQuote != null) {
                options = new EvdeFen.Sql.RebuildOptions(openQuote + "{0}" + closeQuote, "@", true, false, true, false, false);
            }
            return options;
        }

        /// <summary>
        /// Any failure reading or converting "Timeout" leaves 15.
        /// </summary>
        internal int GetTimeoutSeconds() {
            int timeout = 15;
            try {
                timeout = Chu.i<string>(GetConnectionProperty("Timeout"), 241, 194);
            }
            catch (Exception) {
            }
            return timeout;
        }

        /// <summary>
        /// Tries candidates in order and returns the first one accepted: empty input unchanged; a
        /// path StringUtil.Rt accepts, unchanged; a non-null result of ResolveHomePath; the path
        /// joined to the current location when the checks on it pass; finally the path combined
        /// with the parent directory derived from the calling assembly. Any exception gives null.
        /// </summary>
        public string ResolveFilePath(string path, bool checkFile) {
            try {
                if (string.IsNullOrEmpty(path)) {
                    return path;
                }
                if (StringUtil.Rt(path)) {
                    return path;
                }
                string home = ResolveHomePath(path);
                if (home != null) {
                    return home;
                }
                string combined = StringUtil.P(MelmeTro.Formatters.endswith.GetCurrentLocation('Ş', 370), path);
                if (checkFile && StringUtil.P(combined)) {
                    return combined;
                }
                if (StringUtil.RB(combined)) {
                    return combined;
                }
                return Path.Combine(MelmeTro.help.odata.pg_apisrvquery_rst.GetParentDirectory<string>(ArrayCopyHelper.H<System.Reflection.Assembly>(JsonDocumentWriter.GetCallerAssembly(401, 497), 114, 99), 920, 'Ϛ').ToString(), path);
            }
            catch (Exception) {
            }
            return null;
        }

        /// <summary>
        /// Resolved via ResolveLocationPath; a property that was never set gives "" rather than
        /// null.
        /// </summary>
        public string GetLocation() {
            string location = GetConnectionProperty("Location");
            location = ResolveLocationPath(location);
            return location == null ? "" : location;
        }

        /// <summary>
        /// With one schema per connection, the path is the location itself for a null or
        /// "APIServer" schema (compared ignoring case), and any other schema is passed with the
        /// location to StringUtil.P. With multiple schemas the location is used unchanged.
        /// </summary>
        internal string GetSchemaPath() {
            string path;
            if (ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas)) {
                path = GetLocation();
            }
            else {
                string schema = GetSchemaName();
                if (schema == null || ByteConverter.EqualsOrdinalIgnoreCase(schema, "APIServer")) {
                    path = GetLocation();
                }
                else {
                    path = StringUtil.P(GetLocation(), schema);
                }
            }
            return path;
        }

        /// <summary>
        /// Non-empty only with AllowMultipleSchemas, taking "schema" first and "profile" when that
        /// is empty; otherwise "", which makes GetSchemaName read its regular property.
        /// </summary>
        internal string GetSchemaSetting() {
            string schema;
            if (ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.AllowMultipleSchemas)) {
                string value = GetConnectionProperty("schema");
                if (!(value != null && value.Length > 0)) {
                    value = GetConnectionProperty("profile");
                }
                schema = value;
            }
            else {
                schema = "";
            }
            return schema;
        }

        /// <summary>
        /// Gives "" when no log file is set.
        /// </summary>
        internal string GetLogFile() {
            string logFile = GetConnectionProperty("Logfile");
            logFile = ResolveLocationPath(logFile);
            if (logFile == null) {
                return "";
            }
            return logFile;
        }

        /// <summary>
        /// Default 1; an empty property or a MIRORELException while converting also gives 1.
        /// </summary>
        internal int GetVerbosity() {
            int verbosity = 1;
            try {
                string value = GetConnectionProperty("Verbosity");
                if (value != null && !MelmeTro.unauth_rst.StringsEqual<string, string>(value, "", 619, 534)) {
                    verbosity = StringUtil.rW(GetConnectionProperty("Verbosity"), 1);
                }
            }
            catch (MelmeTro.MIRORELException) {
                verbosity = 1;
            }
            return verbosity;
        }

        internal bool UsesUpperCaseIdentifiers() {
            return GetConnectionBool("UpperCaseIdentifiers", false);
        }

        /// <summary>
        /// Falls back to "2000" when the property is unset or empty, before conversion by
        /// ParameterBinder.UU.
        /// </summary>
        internal int GetDefaultColumnSize() {
            string size = GetConnectionProperty("defaultcolumnsize");
            if (!(size != null && size.Length > 0)) {
                size = "2000";
            }
            return ParameterBinder.UU(size);
        }

        /// <summary>
        /// Three blob properties are expanded into separate properties in a fixed order (other,
        /// applicationsettings, profilesettings), so a key present in more than one section is
        /// stored last from the later one.
        /// </summary>
        internal void LoadSettingsSections() {
            if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(properties, "other", 776, 823)) {
                LoadSettingsFrom((string)properties.Get2("other"));
            }
            if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(properties, "applicationsettings", 598, 617)) {
                LoadSettingsFrom((string)properties.Get2("applicationsettings"));
            }
            if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(properties, "profilesettings", 706, 765)) {
                LoadSettingsFrom((string)properties.Get2("profilesettings"));
            }
        }

        /// <summary>
        /// Each parsed key goes through StoreConnectionProperty, so the usual key treatment and the
        /// catalog, schema, uid and pwd copies apply.
        /// </summary>
        internal void LoadSettingsFrom(string settingsText) {
            ObjectHashtable settings = ParameterBinder.Y(settingsText);
            ArrayListEnumerator keys = settings.GetKeyList();
            while (keys.HasNext()) {
                string key = (string)keys.Next();
                StoreConnectionProperty(key, (string)settings.Get(key));
            }
        }

        internal string GetConnectionTag() {
            return context.ConnectionText;
        }

        /// <summary>
        /// Uses encodeValues false, so values come out without the encoding step.
        /// </summary>
        public string GetConnectionString(bool cacheKeyOnly) {
            return BuildConnectionString(cacheKeyOnly, false);
        }

        /// <summary>
        /// Builds key="value" pairs joined by ";". The keys are collected into a list that is
        /// passed to sysdatetime.M before the loop; values that are not strings and the
        /// connectionobject entry are skipped.
        /// </summary>
        public string BuildConnectionString(bool cacheKeyOnly, bool encodeValues) {
            TextBuilder builder = new TextBuilder();
            ArrayList keys = new ObjectStack2();
            ArrayListEnumerator keyEnum = properties.GetKeyList();
            while (keyEnum.HasNext()) {
                string key = (string)keyEnum.Next();
                keys.Add(key);
            }
            MelmeTro.Formatters.sysdatetime.M<System.Collections.ArrayList>((ObjectStack2)keys, 'ɨ', 621);
            for (int i = 0; i < ((ObjectStack2)keys).GetCount(); i++) {
                string key = (string)((ObjectStack2)keys).GetAt(i);
                object valueObject = properties.Get2(key);
                if (!(valueObject is string)) {
                    continue;
                }
                string value = (string)valueObject;
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(key, "connectionobject", 12, 113)) {
                    continue;
                }
                // For a cache key only, keys starting with "_" and keys IsCacheKeyProperty rejects
                // are left out, so those settings do not change the key.
                if (cacheKeyOnly && MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(key, "_", 377, 337)) {
                    continue;
                }
                if (cacheKeyOnly && !IsCacheKeyProperty(key)) {
                    continue;
                }
                // With encodeValues, "cacheconnection" goes through StringUtil.er and every other
                // value through StringUtil.WK together with the password property names.
                if (encodeValues) {
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(key, 555, 540), "cacheconnection", 283, 358)) {
                        value = StringUtil.er(value, false);
                    }
                    else {
                        value = StringUtil.WK(key, value, ProviderSettings.GetPasswordPropertyNames());
                    }
                }
                // Quotes inside are doubled and the value is wrapped in quotes. Example: a"b
                // becomes "a""b".
                value = "\"" + value.Replace("\"", "\"\"") + "\"";
                // The ";" separator goes only between pairs, never before the first.
                if (builder.Length > 0) {
                    builder.Append(";");
                }
                builder.Append(StringUtil.FM("{0}={1}", new string[] { key, value }));
            }
            return builder.ToString();
        }

        public string GetSettingsPath() {
            return cacheManager.GetCacheFilePath();
        }

        /// <summary>
        /// Returns tables and views together, filtered by %-patterns. The cache is asked for both
        /// kinds; if a named table is found in either, or both kinds are cached when no name is
        /// given, the cache alone is used. Otherwise each schema from GetSchemaList is queried for
        /// whichever kind was not cached, and the fresh results are saved. The patterns go to the
        /// cache and queries as given and are then applied through NameParts.
        /// </summary>
        public TableInfoCollection FindAllTables(string catalog, string schema, string table) {
            bool fromCache = false;
            EvdeFen.Sql.TableInfo[] cachedViews = null;
            EvdeFen.Sql.TableInfo[] cachedTables = null;
            TableInfoCollection views = new TableInfoCollection();
            TableInfoCollection tables = new TableInfoCollection();
            if (GetConnectionBool("cachemetadatatable", ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.CacheMetadataTables, true))) {
                cacheManager.ResetCache();
                string catalogToCheck = null;
                string schemaToCheck = null;
                if (ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false)) {
                    catalogToCheck = catalog;
                }
                else {
                    catalogToCheck = GetCatalogName();
                }
                if (ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false)) {
                    schemaToCheck = schema;
                }
                else {
                    schemaToCheck = GetSchemaName();
                }
                EvdeFen.Sql.SchemaInfo schemaInfo = new EvdeFen.Sql.SchemaInfo(catalogToCheck, schemaToCheck, null);
                cachedTables = cacheManager.GetTables(schemaInfo, table, CacheObjectKind.n);
                if (cachedTables != null) {
                    tables = new TableInfoCollection(cachedTables);
                }
                cachedViews = cacheManager.GetTables(schemaInfo, table, CacheObjectKind.v);
                if (cachedViews != null) {
                    views = new TableInfoCollection(cachedViews);
                }
                // Example: table "A" found among cached views only is enough to skip querying;
                // with no name, both lists must be cached.
                if (table != null) {
                    if (((LookupCollection<EvdeFen.Sql.TableInfo>)tables).ContainsKey(table) || ((LookupCollection<EvdeFen.Sql.TableInfo>)views).ContainsKey(table)) {
                        fromCache = true;
                    }
                }
                else if (cachedTables != null && cachedViews != null) {
                    fromCache = true;
                }
            }
            if (!fromCache) {
                TypedList<EvdeFen.Sql.SchemaInfo> schemas = GetSchemaList(catalog, schema);
                for (int i = 0; i < schemas.GetCount(); i++) {
                    EvdeFen.Sql.SchemaInfo schemaInfo = schemas.Get(i);
                    try {
                        EvdeFen.Sql.TableInfo[] foundTables = null;
                        // A kind already found in the cache is not queried again, so its cached
                        // rows stay.
                        if (cachedTables == null) {
                            foundTables = QueryTables(schemaInfo.GetCatalogName(), schemaInfo.GetSchemaName(), table);
                            tables.MergeFrom(new TableInfoCollection(foundTables));
                        }
                        EvdeFen.Sql.TableInfo[] foundViews = null;
                        if (cachedViews == null) {
                            foundViews = QueryViews(schemaInfo.GetCatalogName(), schemaInfo.GetSchemaName(), table);
                            views.MergeFrom(new TableInfoCollection(foundViews));
                        }
                        // Saved under the arguments as passed, once per schema visited.
                        if (GetConnectionBool("cachemetadatatable", ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.CacheMetadataTables, true))) {
                            if (cachedTables == null) {
                                cacheManager.SaveTables(catalog, schema, table, foundTables, CacheObjectKind.n);
                            }
                            if (cachedViews == null) {
                                cacheManager.SaveTables(catalog, schema, table, foundViews, CacheObjectKind.v);
                            }
                        }
                    }
                    catch (Exception ex) {
                        throw new MelmeTro.MIRORELException("ConnectionException", MimeCodecException.GetExceptionText(ex));
                    }
                }
            }
            // Views are merged into tables before filtering, so a single collection is returned.
            tables.MergeFrom(views);
            NameParts catalogParts = new NameParts(catalog);
            NameParts schemaParts = new NameParts(schema);
            NameParts tableParts = new NameParts(table);
            if (catalogParts.PartKind != NameParts.MatchNone) {
                tables.Filter(catalogParts.PartKind, catalogParts.PartName, "CatalogName");
            }
            if (schemaParts.PartKind != NameParts.MatchNone) {
                tables.Filter(schemaParts.PartKind, schemaParts.PartName, "SchemaName");
            }
            if (tableParts.PartKind != NameParts.MatchNone) {
                tables.Filter(tableParts.PartKind, tableParts.PartName, "TableName");
            }
            return tables;
        }

        /// <summary>
        /// Loads tables or views (by type) for exact names. A cache hit is returned without the
        /// filtering below. On a miss every schema from GetSchemaList is queried, the raw result is
        /// saved, and then hidden entries (unless includeHidden) and names not equal to table,
        /// ignoring case, are removed. The result is sorted when SortTables is on (default true).
        /// </summary>
        internal TableInfoCollection LoadTableSet(string catalog, string schema, string table, CacheObjectKind type, bool includeHidden) {
            EvdeFen.Sql.TableInfo[] tables = null;
            if (GetConnectionBool("cachemetadatatable", ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.CacheMetadataTables, true))) {
                cacheManager.ResetCache();
                string catalogToCheck = null;
                string schemaToCheck = null;
                if (ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false)) {
                    catalogToCheck = catalog;
                }
                else {
                    catalogToCheck = GetCatalogName();
                }
                if (ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false)) {
                    schemaToCheck = schema;
                }
                else {
                    schemaToCheck = GetSchemaName();
                }
                tables = cacheManager.GetTables(new EvdeFen.Sql.SchemaInfo(catalogToCheck, schemaToCheck, null), table, type);
            }
            if (tables == null) {
                TypedList<EvdeFen.Sql.SchemaInfo> schemas = GetSchemaList(catalog, schema);
                TableInfoCollection collected = new TableInfoCollection();
                try {
                    TypedEnumerator<EvdeFen.Sql.SchemaInfo> schemaEnum = schemas.GetTypedEnumerator();
                    try {
                        while (schemaEnum.MoveNext()) {
                            EvdeFen.Sql.SchemaInfo schemaInfo = schemaEnum.Current;
                            if (type == CacheObjectKind.v) {
                                collected.MergeFrom(new TableInfoCollection(QueryViews(schemaInfo.GetCatalogName(), schemaInfo.GetSchemaName(), table)));
                            }
                            else {
                                collected.MergeFrom(new TableInfoCollection(QueryTables(schemaInfo.GetCatalogName(), schemaInfo.GetSchemaName(), table)));
                            }
                        }
                    }
                    finally {
                        if (schemaEnum is IDisposable) {
                            ((IDisposable)schemaEnum).Dispose();
                        }
                    }
                    tables = collected.ToArray();
                }
                catch (Exception ex) {
                    throw new MelmeTro.MIRORELException("ConnectionException", MimeCodecException.GetExceptionText(ex));
                }
                if (GetConnectionBool("cachemetadatatable", ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.CacheMetadataTables, true))) {
                    cacheManager.SaveTables(catalog, schema, table, tables, type);
                }
                // The filter loop is skipped only when hidden entries are wanted and no name was
                // given, the one case where nothing would be removed.
                if (!(includeHidden && table == null)) {
                    TypedList<EvdeFen.Sql.TableInfo> filtered = new TypedList<EvdeFen.Sql.TableInfo>();
                    for (int i = 0; i < tables.Length; i++) {
                        EvdeFen.Sql.TableInfo info = tables[i];
                        if (!includeHidden && info.GetIsHidden()) {
                            continue;
                        }
                        if (table != null && !ByteConverter.EqualsOrdinalIgnoreCase(table, info.GetTableName())) {
                            continue;
                        }
                        filtered.Add(info);
                    }
                    tables = filtered.ToArrayOf(typeof(EvdeFen.Sql.TableInfo));
                }
            }
            TableInfoCollection result = new TableInfoCollection(tables);
            if (ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SortTables, true)) {
                result.Sort();
            }
            return result;
        }

        /// <summary>
        /// GetColumns supplies the rows. Unless unfiltered and includePseudoColumns are both true,
        /// pseudo columns (IsPseudoColumn extra info) are dropped when not wanted. Any failure
        /// becomes ConnectionException.
        /// </summary>
        internal ColumnInfoCollection LoadColumns(string catalog, string schema, string table, bool unfiltered, bool includePseudoColumns) {
            EvdeFen.Sql.ColumnInfo[] columns;
            try {
                columns = GetColumns(catalog, schema, table);
                if (!(unfiltered && includePseudoColumns)) {
                    TypedList<EvdeFen.Sql.ColumnInfo> visible = new TypedList<EvdeFen.Sql.ColumnInfo>();
                    for (int i = 0; i < columns.Length; i++) {
                        EvdeFen.Sql.ColumnInfo column = columns[i];
                        if (!includePseudoColumns && StringUtil.rg(column.GetExtraInfo("IsPseudoColumn"), false)) {
                            continue;
                        }
                        // Hidden columns are dropped even when pseudo columns are kept.
                        if (!column.GetIsHidden()) {
                            visible.Add(column);
                        }
                    }
                    columns = visible.ToArrayOf(typeof(EvdeFen.Sql.ColumnInfo));
                }
            }
            catch (Exception ex) {
                throw new MelmeTro.MIRORELException("ConnectionException", MimeCodecException.GetExceptionText(ex));
            }
            return new ColumnInfoCollection(columns);
        }

        /// <summary>
        /// Queries procedures, narrows them to the exact name when one is given (ignoring case) and
        /// wraps them in AuthResult, calling result.Q when the SortProcedures option is on (default
        /// true). With logQuery the start message is logged at level 3. Errors from the query
        /// become ConnectionException.
        /// </summary>
        internal AuthResult LoadProcedures(string catalog, string schema, string procedureName, bool logQuery) {
            TextBuilder message = new TextBuilder();
            message.Append(TraceMessages.FormatMessage("Executing procedure schema query: [{0}],", new object[] { procedureName }));
            if (logQuery) {
                LogMessage(message.ToString(), 3);
            }
            EvdeFen.Sql.SpInfo[] procedures;
            try {
                procedures = QueryProcedures(catalog, schema, procedureName);
            }
            catch (Exception ex) {
                throw new MelmeTro.MIRORELException("ConnectionException", MimeCodecException.GetExceptionText(ex));
            }
            if (procedures != null && procedureName != null) {
                TypedList<EvdeFen.Sql.SpInfo> matching = new TypedList<EvdeFen.Sql.SpInfo>();
                for (int i = 0; i < procedures.Length; i++) {
                    EvdeFen.Sql.SpInfo procedure = procedures[i];
                    if (procedureName == null || ByteConverter.EqualsOrdinalIgnoreCase(procedureName, procedure.GetProcedureName())) {
                        matching.Add(procedure);
                    }
                }
                procedures = matching.ToArrayOf(typeof(EvdeFen.Sql.SpInfo));
            }
            AuthResult result = new AuthResult(procedures);
            if (ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SortProcedures, true)) {
                result.Q();
            }
            return result;
        }

        /// <summary>
        /// Wraps GetProcedureParameters, turning any failure into ConnectionException.
        /// </summary>
        internal IParameterRows LoadProcedureParameters(string catalog, string schema, string procedureName, bool logQuery) {
            TextBuilder message = new TextBuilder();
            message.Append(TraceMessages.FormatMessage("Executed procedure parameters schema query: [{0}].", new object[] { procedureName }));
            EvdeFen.Sql.SpParameterInfo[] parameters;
            try {
                parameters = GetProcedureParameters(catalog, schema, procedureName);
            }
            catch (Exception ex) {
                throw new MelmeTro.MIRORELException("ConnectionException", MimeCodecException.GetExceptionText(ex));
            }
            return new IParameterRows(parameters);
        }

        /// <summary>
        /// Built once and kept until ResetState clears it.
        /// </summary>
        protected internal virtual EvdeFen.Sql.DbOption GetDbOption() {
            if (context.DbOption == null) {
                context.DbOption = ConfigReader.i.Build();
            }
            return context.DbOption;
        }

        /// <summary>
        /// Tears down in order: the active session, the caches, the cache factory and this
        /// connection's paged-query slots, then the state fields. The property table is replaced
        /// with an empty one, so every property set before open is gone and must be set again
        /// before reopening.
        /// </summary>
        internal void ResetState() {
            ResultSetWrapper session = GetActiveSession();
            if (session != null) {
                session.Close();
            }
            cacheManager.CloseCaches();
            if (contextFactory != null) {
                contextFactory.Release();
            }
            PagedQueryCommand.ReleaseAllSlots(this);
            properties = new TypedHashtable<string, object>();
            isOpen = false;
            // Clearing the data access makes the next GetDataAccess build a new one.
            context.DataAccess = null;
            sqlEngine = null;
            context.FourthOption = null;
            context.DbOption = null;
            contextFactory = null;
        }

        internal void SetActiveSession(ResultSetWrapper session) {
            activeSession = session;
        }

        /// <summary>
        /// Checked only when Location is set: the value StringUtil.Ru derives from it must pass
        /// StringUtil.P or the open fails with ConnectionException naming the location.
        /// </summary>
        internal void ValidateLocation() {
            string location = GetLocation();
            if (!string.IsNullOrEmpty(location)) {
                string parent = StringUtil.Ru(location);
                if (!StringUtil.P(parent)) {
                    throw ErrorFactory2.Y("ConnectionException", "The file or the folder provided in the connection string does not exist. Location: {0}", new object[] { location });
                }
            }
        }

        /// <summary>
        /// Each step relies on the earlier ones: settings sections first, so their keys are visible
        /// to every later step; cultures; location check; DbOption before
        /// ApplyDynamicPropertyDefaults, which reads it; runtime settings before the dynamic
        /// defaults, so defaults only fill what is still unset; cache setup; value modes; logging
        /// before connecting, so the connect is logged; catalog and schema defaults after
        /// connecting, since they may query the source; cache settings; custom functions.
        /// </summary>
        private void OpenCore() {
            LoadSettingsSections();
            formatSettings.SetCulture(GetCurrentCulture());
            formatSettings.SetFormatProvider(GetConfiguredCulture());
            ValidateLocation();
            context.DbOption = GetDbOption();
            LoadRuntimeSettings();
            ApplyDynamicPropertyDefaults();
            cacheManager.InitializeCache();
            cacheManager.BuildConnectionString(true);
            ApplyValueModes();
            InitializeLogging();
            ConnectDataAccess();
            ApplyDefaultCatalogAndSchema();
            cacheManager.LoadCacheSettings();
            ApplyCustomFunctionSetting();
            // Set last: during the steps above the connection still counts as closed, so
            // SetConnectionProperty accepts any name and GetCatalogName and GetSchemaName use
            // their closed defaults. A failure in any step leaves it false.
            isOpen = true;
        }

        /// <summary>
        /// Sets a connection property.
        /// </summary>
        public void StoreConnectionProperty(string name, object value) {
            // The stored key is name after StringUtil.RD and then StringUtil.gR, which is given
            // the \s+ pattern and an empty replacement.
            string key = StringUtil.RD(name);
            key = StringUtil.gR(key, "\\s+", "");
            if (properties == null) {
                properties = new TypedHashtable<string, object>();
            }
            // A null value stores nothing and leaves any existing value in place, but the cache
            // connection string is still rebuilt.
            if (value != null) {
                string activeCatalogProp = ConfigReader.i.GetConfigAsString(EvdeFen.Sql.DbOptions.CatalogProperty);
                string activeSchemaProp = ConfigReader.i.GetConfigAsString(EvdeFen.Sql.DbOptions.SchemaProperty);
                // If the key is the provider's CatalogProperty or SchemaProperty, the value is
                // also stored under "catalog" or "schema"; the catalog match takes precedence.
                if (!string.IsNullOrEmpty(activeCatalogProp) && StringUtil.ru(key, activeCatalogProp)) {
                    properties.Put("catalog", value);
                }
                else if (!string.IsNullOrEmpty(activeSchemaProp) && StringUtil.ru(key, activeSchemaProp)) {
                    properties.Put("schema", value);
                }
                properties.Put(key, value);
                // uid and pwd are matched on the name as passed, before key treatment, and copied
                // to "user" and "password".
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "uid", 668, 737)) {
                    properties.Put("user", value);
                }
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "pwd", 281, 356)) {
                    properties.Put("password", value);
                }
            }
            // Runs on every call so the cache manager's connection string follows the property
            // table.
            cacheManager.BuildConnectionString(false);
        }

        /// <summary>
        /// Splits each argument into NameParts; only exact names reach LoadTableSet (wildcards
        /// become null, meaning load all), and the patterns are then applied with Filter. Example:
        /// table "ord%" loads all tables and then keeps those starting with "ord".
        /// </summary>
        private TableInfoCollection FilterTableSet(string catalog, string schema, string table, CacheObjectKind type, bool includeHidden) {
            NameParts catalogParts = new NameParts(catalog);
            NameParts schemaParts = new NameParts(schema);
            NameParts tableParts = new NameParts(table);
            TableInfoCollection tables = LoadTableSet(catalogParts.RawName, schemaParts.RawName, tableParts.RawName, type, includeHidden);
            if (catalogParts.PartKind != NameParts.MatchNone) {
                tables.Filter(catalogParts.PartKind, catalogParts.PartName, "CatalogName");
            }
            if (schemaParts.PartKind != NameParts.MatchNone) {
                tables.Filter(schemaParts.PartKind, schemaParts.PartName, "SchemaName");
            }
            if (tableParts.PartKind != NameParts.MatchNone) {
                tables.Filter(tableParts.PartKind, tableParts.PartName, "TableName");
            }
            return tables;
        }

        /// <summary>
        /// Only for providers without multi-catalog support: when no catalog is set, the first name
        /// from GetCatalogNames is stored. The schema is handled the same way from GetSchemas2 on
        /// the current catalog.
        /// </summary>
        private void ApplyDefaultCatalogAndSchema() {
            if (GetConnectionProperty("catalog") == null && ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false) == false) {
                string[] catalogs = GetCatalogNames();
                if (catalogs != null && catalogs.Length > 0) {
                    StoreConnectionProperty("catalog", catalogs[0]);
                }
            }
            if (GetConnectionProperty("schema") == null && ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false) == false) {
                EvdeFen.Sql.SchemaInfo[] schemas = GetSchemas2(GetCatalogName());
                if (schemas != null && schemas.Length > 0) {
                    StoreConnectionProperty("schema", schemas[0].GetSchemaName());
                }
            }
        }

        /// <summary>
        /// Rebuilds the logger from scratch. Any exception is swallowed, leaving logger null, so
        /// the connection still opens without file logging.
        /// </summary>
        private void InitializeLogging() {
            try {
                logger = null;
                string logFile = ResolveLogFilePath();
                int verbosity = GetVerbosity();
                if (string.IsNullOrEmpty(logFile) && logSource != null) {
                    logFile = "SINKEVENT://" + GetConnectionTag();
                }
                if (logFile != null && logFile.Length > 0) {
                    // With a sink, the resolved log file and the Verbosity property are written
                    // back; a level below 3 is raised to 3 before it is stored.
                    if (logSource != null) {
                        StoreConnectionProperty("logfile", logFile);
                        int level = StringUtil.rW(GetConnectionProperty("Verbosity"), 3);
                        if (level < 3) {
                            level = 3;
                        }
                        StoreConnectionProperty("verbosity", StringUtil.RG(level));
                    }
                    // LogChannel.Acquire is given the file, verbosity and maximum size, and the
                    // logger is created from the channel's key with the same verbosity.
                    LogChannel channel = LogChannel.Acquire(logFile, verbosity, GetMaxLogFileSize());
                    if (logSource != null) {
                        channel.SetSink(logSource);
                    }
                    string key = channel.GetKey();
                    logger = new ConnectionLogger(key, verbosity);
                }
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// A set log file is combined with GetBaseDirectory's result when the ResolveFlag check on
        /// it is false; otherwise it is used as given.
        /// </summary>
        private string ResolveLogFilePath() {
            string logFile = GetLogFile();
            if (logFile != null && logFile.Length > 0) {
                string baseDirectory = GetBaseDirectory();
                if (!PrintTagHandler.ResolveFlag<string>(logFile, 514, 613)) {
                    logFile = StringUtil.P(baseDirectory, logFile);
                }
            }
            return logFile;
        }

        /// <summary>
        /// The location when available, otherwise the value from GetCurrentLocation.
        /// </summary>
        private string GetBaseDirectory() {
            string location = GetLocation();
            string directory;
            if (location != null) {
                directory = location;
            }
            else {
                directory = MelmeTro.Formatters.endswith.GetCurrentLocation('Ć', 298);
            }
            return directory;
        }

        private System.Globalization.CultureInfo GetCurrentCulture() {
            string name = "Current";
            return SqlValueConverter.GetCultureFromName(name);
        }

        /// <summary>
        /// The "culture" property wins over the CultureName option.
        /// </summary>
        private System.Globalization.CultureInfo GetConfiguredCulture() {
            string culture = GetConnectionProperty("culture");
            if (string.IsNullOrEmpty(culture)) {
                culture = ConfigReader.i.GetConfigAsString(EvdeFen.Sql.DbOptions.CultureName);
            }
            return SqlValueConverter.GetCultureFromLocale(culture);
        }

        private string GetMaxLogFileSize() {
            return GetConnectionProperty("maxlogfilesize");
        }

        /// <summary>
        /// Loads extra properties from the file named by "runtimesettings". A file that
        /// IsAccessible rejects fails the open with ConnectionException.
        /// </summary>
        private void LoadRuntimeSettings() {
            string path = (string)properties.Get2("runtimesettings");
            if (path != null && path.Length > 0) {
                FileItem file = new FileItem(path);
                if (!file.IsAccessible()) {
                    throw ErrorFactory2.Y("ConnectionException", "Loading runtime settings failed. The file specified does not exist. File: {0}.", new object[] { path });
                }
                string content = StringUtil.Q(path);
                int start = 0;
                // Characters EcCurve.IsValidCharacter accepts are skipped from the front, then
                // from the back, stopping at start.
                while (start < content.Length) {
                    if (!EcCurve.IsValidCharacter(content[start], 915, 'ρ')) {
                        break;
                    }
                    start++;
                }
                int end = content.Length - 1;
                while (end > start) {
                    if (!EcCurve.IsValidCharacter(content[end], 618, 'ȸ')) {
                        break;
                    }
                    end--;
                }
                // The span runs from start to end inclusive; line breaks are then turned into ";"
                // so each line becomes one entry. Example: "a=1\r\nb=2" becomes "a=1;b=2".
                content = ByteConverter.Substring(content, start, end + 1).Replace("\r\n", "\n").Replace("\n", ";");
                // Each parsed entry is stored through StoreConnectionProperty, so runtime settings
                // override earlier values for the same key.
                ObjectHashtable settings = (ObjectHashtable)ParameterBinder.Y(content);
                ArrayListEnumerator keys = (ArrayListEnumerator)settings.GetKeyList();
                while (keys.HasNext()) {
                    string key = (string)keys.Next();
                    StoreConnectionProperty(key, (string)settings.Get(key));
                }
            }
        }

        /// <summary>
        /// Runs only when the DbOption has a dynamic property. Each item from ReadConnectionItems
        /// that has a name gets its "info:default" value (or "") stored, but only when the property
        /// is not already set, so values set earlier win.
        /// </summary>
        private void ApplyDynamicPropertyDefaults() {
            if (!context.DbOption.GetHasDynamicProperty()) {
                return;
            }
            TypedList<MelmeTro.MIRORELItem> items = ReadConnectionItems();
            TypedEnumerator<MelmeTro.MIRORELItem> itemEnum = items.GetTypedEnumerator();
            try {
                while (itemEnum.MoveNext()) {
                    MelmeTro.MIRORELItem item = itemEnum.Current;
                    string name = item.GetAttr("info:name");
                    if (name != null) {
                        // The item name gets the GetPathPart and whitespace treatment used for
                        // keys; the default is put straight into the table, without
                        // StoreConnectionProperty's copies or its cache connection string refresh.
                        name = StringUtil.gR(MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 126, 73), "\\s+", "");
                        if (!MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(properties, name, 686, 657)) {
                            string value = item.GetAttr("info:default");
                            properties.Put(name, value == null ? "" : value);
                        }
                    }
                }
            }
            finally {
                if (itemEnum is IDisposable) {
                    ((IDisposable)itemEnum).Dispose();
                }
            }
        }

        /// <summary>
        /// Reads items from "sys_connect.rsd" through a ForwardingConnection bound to this
        /// connection. A MIRORELException, or a result that is not a list, gives an empty list;
        /// items of type SUMMARY are dropped.
        /// </summary>
        internal TypedList<MelmeTro.MIRORELItem> ReadConnectionItems() {
            object connectItems;
            try {
                ForwardingConnection forwarding = new ForwardingConnection(null);
                forwarding.SetConnection(this);
                connectItems = forwarding.GetResultsWithInfo("sys_connect.rsd", true);
            }
            catch (MelmeTro.MIRORELException) {
                connectItems = null;
            }
            TypedList<MelmeTro.MIRORELItem> remainingItems = new TypedList<MelmeTro.MIRORELItem>();
            if (connectItems is TypedList<MelmeTro.MIRORELItem>) {
                TypedEnumerator<MelmeTro.MIRORELItem> itemEnum = ((TypedList<MelmeTro.MIRORELItem>)connectItems).GetTypedEnumerator();
                try {
                    while (itemEnum.MoveNext()) {
                        MelmeTro.MIRORELItem item = itemEnum.Current;
                        string type = item.GetAttr("info:type");
                        if (!StringUtil.ru("SUMMARY", type)) {
                            remainingItems.Add(item);
                        }
                    }
                }
                finally {
                    if (itemEnum is IDisposable) {
                        ((IDisposable)itemEnum).Dispose();
                    }
                }
            }
            return remainingItems;
        }

        /// <summary>
        /// Creates the data access if needed and calls Connect. Failures are logged at level 0 and
        /// rethrown as MIRORELException with an empty code; success is logged at level 4 with the
        /// elapsed time.
        /// </summary>
        private void ConnectDataAccess() {
            TextBuilder message = new TextBuilder();
            message.Append("Executed connect: ");
            long start = Clock.F();
            try {
                if (context.DataAccess == null) {
                    context.DataAccess = CreateDefaultDataAccess();
                }
                context.DataAccess.Connect();
            }
            catch (Exception ex) {
                message.Append(" Error: " + StringUtil.cP(ex));
                LogMessage(message.ToString(), 0);
                throw new MelmeTro.MIRORELException("", MimeCodecException.GetExceptionText(ex));
            }
            long end = Clock.F();
            message.Append("Success: (" + (end - start) + " ms)");
            LogMessage(message.ToString(), 4);
        }

        private void DisconnectDataAccess() {
            TextBuilder message = new TextBuilder();
            message.Append("Executed sys_disconnect: ");
            long start = Clock.F();
            try {
                EvdeFen.Sql.IDataNode node = GetDataAccess();
                ((EvdeFen.Sql.IDataAccess)node).Disconnect();
            }
            catch (Exception ex) {
                message.Append(" Error: " + StringUtil.cP(ex));
                LogMessage(message.ToString(), 0);
                // Disconnect failures are logged at level 0 and swallowed, so closing continues.
                return;
            }
            long end = Clock.F();
            message.Append("Success: (" + (end - start) + " ms)");
            LogMessage(message.ToString(), 4);
        }

        /// <summary>
        /// Leaves names unchanged unless UpperCaseIdentifiers is on; null and "" are always
        /// returned as they are.
        /// </summary>
        private string NormalizeIdentifier(string name) {
            if (UsesUpperCaseIdentifiers() && !string.IsNullOrEmpty(name)) {
                name = MelmeTro.unauth_rst.NormalizeName<string>(name, 695, 737);
            }
            return name;
        }

        /// <summary>
        /// Passes "allowcustomfunctions" (default false) to context.ThirdOption.e.
        /// </summary>
        private void ApplyCustomFunctionSetting() {
            context.ThirdOption.e(GetConnectionBool("allowcustomfunctions", false));
        }

        /// <summary>
        /// Each mode changes only when its property is present.
        /// </summary>
        private void ApplyValueModes() {
            if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(properties, "emptyvaluemode", 660, 683)) {
                EmptyValueMode = NullHandlingOptions.ParseEmptyMode((string)properties.Get2("emptyvaluemode"));
            }
            if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(properties, "nullvaluemode", 361, 342)) {
                NullValueMode = NullHandlingOptions.ParseNullMode((string)properties.Get2("nullvaluemode"));
            }
        }

        /// <summary>
        /// With the CacheKeyProperties option set, a property counts only if the lookup of the
        /// GetPathPart form of its name in that text does not return -1. Without the option, every
        /// property counts except "schemacacheduration" and "other".
        /// </summary>
        private bool IsCacheKeyProperty(string name) {
            bool isKey = false;
            string cacheKeyProperties = ConfigReader.i.GetConfigAsString(EvdeFen.Sql.DbOptions.CacheKeyProperties);
            if (!string.IsNullOrEmpty(cacheKeyProperties)) {
                if (StringIndexer.N<string, string>(cacheKeyProperties, MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 337, 358), 23, 103) != -1) {
                    isKey = true;
                }
            }
            else if (!(MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 582, 625), "schemacacheduration", 643, 766) || MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 488, 479).Equals("other"))) {
                isKey = true;
            }
            return isKey;
        }

        /// <summary>
        /// Unions the columns of every collected table, used for an unqualified "*" whose statement
        /// table is not in the map. A name and alias pair seen twice throws MimeCodecException.
        /// Example: tables A(id) and B(id) fail on the second id.
        /// </summary>
        private ColumnInfoCollection MergeAllColumns(TypedHashtable<string, ColumnInfoCollection> tables) {
            ColumnInfoCollection all = new ColumnInfoCollection();
            ArrayListEnumerator keys = tables.GetKeyList();
            while (keys.HasNext()) {
                string key = keys.Next().ToString();
                ColumnInfoCollection tableColumns = tables.Get2(key);
                for (int i = 0; i < tableColumns.Count(); i++) {
                    EvdeFen.Sql.ColumnInfo column = tableColumns.ColumnAt(i);
                    if (!all.HasColumn(column.GetColumnName(), column.GetColumnAlias())) {
                        all.Add2(column);
                    }
                    else {
                        throw new MimeCodecException(ErrorFactory2.a("The column name [{0}] already exists.", new object[] {
                            column.GetColumnName()
                        }));
                    }
                }
            }
            return all;
        }

        /// <summary>
        /// Maps the select list of a statement to column metadata from tables. Columns that cannot
        /// be found are skipped, not reported.
        /// </summary>
        private ColumnInfoCollection ResolveStatementColumns(EvdeFen.Sql.SqlStatement statement, TypedHashtable<string, ColumnInfoCollection> tables) {
            ColumnInfoCollection columns = new ColumnInfoCollection();
            EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlColumn> columnEnum = statement.GetColumns().GetEnumerator();
            try {
                while (columnEnum.MoveNext()) {
                    EvdeFen.Sql.SqlColumn column = (EvdeFen.Sql.SqlColumn)(object)columnEnum.Current;
                    // "*" case: unqualified, it takes the statement's own table when that is in
                    // the map and otherwise all tables merged; "t.*" takes t's columns only when t
                    // is in the map.
                    if (column is EvdeFen.Sql.SqlWildcardColumn) {
                        EvdeFen.Sql.SqlTable table = (EvdeFen.Sql.SqlTable)(object)column.GetTable();
                        if (table == null) {
                            string tableName = statement.GetTableName();
                            if (!MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(tables, MelmeTro.includes.infoModal_rst.GetPathPart<string>(tableName, 7, 48), 434, 397)) {
                                columns.MergeFrom(MergeAllColumns(tables));
                            }
                            else {
                                columns.MergeFrom(tables.Get2(MelmeTro.includes.infoModal_rst.GetPathPart<string>(tableName, 1012, 963)));
                            }
                        }
                        else {
                            if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(tables, MelmeTro.includes.infoModal_rst.GetPathPart<string>(table.GetName(), 58, 13), 509, 450)) {
                                columns.MergeFrom(tables.Get2(MelmeTro.includes.infoModal_rst.GetPathPart<string>(table.GetName(), 663, 672)));
                            }
                        }
                    }
                    else {
                        // Plain column: an unqualified one is looked up in the statement's table
                        // by name and alias; a qualified one first resolves the table through
                        // GetResolvedTableName and the column name through GetResolvedColumn, so
                        // aliases reach the stored entry.
                        EvdeFen.Sql.SqlTable table = (EvdeFen.Sql.SqlTable)(object)column.GetTable();
                        if (table == null) {
                            EvdeFen.Sql.SqlTable statementTable = statement.GetTable();
                            if (statementTable != null && MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(tables, MelmeTro.includes.infoModal_rst.GetPathPart<string>(statementTable.GetName(), 163, 148), 264, 311)) {
                                ColumnInfoCollection tableColumns = tables.Get2(MelmeTro.includes.infoModal_rst.GetPathPart<string>(statementTable.GetName(), 834, 885));
                                if (tableColumns.HasColumn(column.GetColumnName(), column.GetAlias())) {
                                    columns.Add2(tableColumns.FindColumn(column.GetColumnName(), column.GetAlias()));
                                }
                            }
                        }
                        else {
                            string tableName = statement.GetResolvedTableName(table.GetName());
                            if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(tables, MelmeTro.includes.infoModal_rst.GetPathPart<string>(tableName, 124, 75), 923, 932)) {
                                ColumnInfoCollection tableColumns = tables.Get2(MelmeTro.includes.infoModal_rst.GetPathPart<string>(tableName, 286, 297));
                                if (tableColumns.HasColumn(statement.GetResolvedColumn(tableName, column.GetColumnName()).GetColumnName(), column.GetAlias())) {
                                    columns.Add2(tableColumns.FindColumn(statement.GetResolvedColumn(tableName, column.GetColumnName()).GetColumnName(), column.GetAlias()));
                                }
                            }
                        }
                    }
                }
            }
            finally {
                if (columnEnum is IDisposable) {
                    ((IDisposable)columnEnum).Dispose();
                }
            }
            return columns;
        }

        /// <summary>
        /// Fills tables with the columns of every table the statement refers to, depth first. WITH
        /// clause queries are processed first and registered under their names, so later references
        /// to them resolve from the map instead of the source.
        /// </summary>
        private void CollectColumns(EvdeFen.Sql.SqlStatement statement, TypedHashtable<string, ColumnInfoCollection> tables) {
            if (statement.GetWithClause() != null) {
                EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlTable> withEnum = statement.GetWithClause().GetEnumerator();
                try {
                    while (withEnum.MoveNext()) {
                        EvdeFen.Sql.SqlTable target = (EvdeFen.Sql.SqlTable)(object)withEnum.Current;
                        if (target.GetQuery() != null) {
                            CollectColumns((EvdeFen.Sql.SqlStatement)target.GetQuery(), tables);
                            // The query's own inner tables are collected before its select list is
                            // resolved against them.
                            tables.Put(MelmeTro.includes.infoModal_rst.GetPathPart<string>(target.GetValidName(), 929, 918), ResolveStatementColumns((EvdeFen.Sql.SqlStatement)target.GetQuery(), tables));
                        }
                    }
                }
                finally {
                    if (withEnum is IDisposable) {
                        ((IDisposable)withEnum).Dispose();
                    }
                }
            }
            // More than one table in the FROM list, or any join, marks the statement as
            // multi-source; CollectTableColumns then turns loaded columns into copies from
            // ToPlainColumns.
            bool hasMultipleSources = false;
            object joins = null;
            object tableRefs = null;
            if (statement is EvdeFen.Sql.SqlQueryStatement) {
                joins = ((EvdeFen.Sql.SqlQueryStatement)statement).GetJoins();
                if (statement is EvdeFen.Sql.SqlSelectStatement) {
                    tableRefs = ((EvdeFen.Sql.SqlSelectStatement)statement).GetTables();
                }
            }
            if ((tableRefs != null && ((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable>)tableRefs).Size() > 1) || (joins is EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlJoin> && ((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlJoin>)joins).Size() > 0)) {
                hasMultipleSources = true;
            }
            // Order: join targets, then listed tables, then the statement's own table.
            if (joins != null) {
                EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlJoin> joinEnum = ((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlJoin>)joins).GetEnumerator();
                try {
                    while (joinEnum.MoveNext()) {
                        EvdeFen.Sql.SqlJoin join = (EvdeFen.Sql.SqlJoin)(object)joinEnum.Current;
                        if (join.GetTable() != null) {
                            CollectTableColumns(join.GetTable(), tables, hasMultipleSources);
                        }
                    }
                }
                finally {
                    if (joinEnum is IDisposable) {
                        ((IDisposable)joinEnum).Dispose();
                    }
                }
            }
            if (tableRefs is EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable>) {
                EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlTable> tableEnum = ((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable>)tableRefs).GetEnumerator();
                try {
                    while (tableEnum.MoveNext()) {
                        EvdeFen.Sql.SqlTable element = (EvdeFen.Sql.SqlTable)(object)tableEnum.Current;
                        CollectTableColumns(element, tables, hasMultipleSources);
                    }
                }
                finally {
                    if (tableEnum is IDisposable) {
                        ((IDisposable)tableEnum).Dispose();
                    }
                }
            }
            if (statement.GetTable() != null) {
                CollectTableColumns(statement.GetTable(), tables, hasMultipleSources);
            }
        }

        /// <summary>
        /// Handles one table reference: a subquery is collected recursively and registered under
        /// its name with the columns it exposes; join and nested-join targets are followed; a named
        /// table that is not a table-valued function is loaded with pseudo columns and then
        /// narrowed by FilterColumns with the PseudoColumns property.
        /// </summary>
        private void CollectTableColumns(EvdeFen.Sql.SqlTable table, TypedHashtable<string, ColumnInfoCollection> tables, bool hasMultipleSources) {
            if (table.GetQuery() != null) {
                CollectColumns((EvdeFen.Sql.SqlStatement)table.GetQuery(), tables);
                tables.Put(MelmeTro.includes.infoModal_rst.GetPathPart<string>(table.GetValidName(), 547, 532), ResolveStatementColumns((EvdeFen.Sql.SqlStatement)table.GetQuery(), tables));
            }
            if (table.GetJoin() != null) {
                object target = table.GetJoin().GetTable();
                if (target is EvdeFen.Sql.SqlTable) {
                    CollectTableColumns((EvdeFen.Sql.SqlTable)target, tables, hasMultipleSources);
                }
            }
            if (table.GetNestedJoin() != null) {
                object target = table.GetNestedJoin();
                if (target is EvdeFen.Sql.SqlTable) {
                    CollectTableColumns((EvdeFen.Sql.SqlTable)target, tables, hasMultipleSources);
                }
            }
            // GetValidName gives the map key; a table already present, for instance from a WITH
            // query of that name, is not loaded from the source.
            if (table.GetTableValueFunction() == null && !string.IsNullOrEmpty(table.GetName())) {
                string virtualTableName = MelmeTro.includes.infoModal_rst.GetPathPart<string>(table.GetValidName(), 1021, 970);
                if (!MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(tables, virtualTableName, 227, 220)) {
                    string pseudoColumns = GetConnectionProperty("PseudoColumns");
                    ColumnInfoCollection columns = FindColumnsFiltered(table.GetCatalog(), table.GetSchema(), table.GetName(), true).FilterColumns(table.GetName(), false, pseudoColumns);
                    // Multi-source queries get copies from ToPlainColumns, renumbered from 0 with
                    // fixed flags and no reference.
                    if (hasMultipleSources) {
                        columns = ToPlainColumns(columns);
                    }
                    tables.Put(virtualTableName, columns);
                }
            }
        }

        /// <summary>
        /// Runs the table query through the data access, wrapped in ChainedDataAccess when
        /// "cachemetadata" is on and always in TableFilterProxy outermost, so the "Tables" property
        /// applies to what the chain returns. Names are rewritten under the same rule as columns;
        /// no cache is touched here. Success and errors are logged at level 1, and errors are
        /// rethrown.
        /// </summary>
        private EvdeFen.Sql.TableInfo[] QueryTables(string catalog, string schema, string tableName) {
            TextBuilder message = new TextBuilder();
            message.Append(TraceMessages.FormatMessage("Executed table schema query: Table: [{0}],", new object[] { tableName }));
            long start = Clock.F();
            try {
                LogMessage(TraceMessages.FormatMessage("Executing table schema query: [{0}].", new object[] { tableName }), 2);
                EvdeFen.Sql.IDataNode node = GetDataAccess();
                if (GetConnectionBool("cachemetadata", false)) {
                    node = new ChainedDataAccess((EvdeFen.Sql.IDataConnection)this, (EvdeFen.Sql.IDataAccess)node);
                }
                node = new TableFilterProxy((EvdeFen.Sql.IDataAccess)node, this);
                TypedList<EvdeFen.Sql.TableInfo> tables = new TypedList<EvdeFen.Sql.TableInfo>();
                EvdeFen.Sql.TableInfo[] info = ((EvdeFen.Sql.IDataAccess)node).GetTables(catalog, schema, tableName);
                bool upperCase = UsesUpperCaseIdentifiers();
                bool returnCatalog = GetConnectionBool("ReturnCatalog", true);
                bool returnSchema = GetConnectionBool("ReturnSchema", true);
                if (!(!upperCase && returnCatalog && returnSchema)) {
                    for (int i = 0; i < info.Length; i++) {
                        EvdeFen.Sql.TableInfo item = info[i];
                        string catalogValue = item.GetCatalogName();
                        string schemaValue = item.GetSchemaName();
                        string name = item.GetTableName();
                        if (!returnCatalog) {
                            catalogValue = null;
                        }
                        if (!returnSchema) {
                            schemaValue = null;
                        }
                        if (upperCase) {
                            catalogValue = NormalizeIdentifier(catalogValue);
                            schemaValue = NormalizeIdentifier(schemaValue);
                            name = NormalizeIdentifier(name);
                        }
                        EvdeFen.Sql.TableInfo copy = new EvdeFen.Sql.TableInfo(catalogValue, schemaValue, name, item.GetTableType(), item.GetProperties(), item.GetRemark(), item.GetIsHidden(), item.GetExtraInfo());
                        tables.Add(copy);
                    }
                    info = tables.ToArrayOf(typeof(EvdeFen.Sql.TableInfo));
                }
                long end = Clock.F();
                message.Append(" ").Append(TraceMessages.FormatMessage("Success: {0} results ({1} ms).", new object[] { info.Length, end - start }));
                LogMessage(message.ToString(), 1);
                return info;
            }
            catch (Exception ex) {
                message.Append(" ").Append(TraceMessages.FormatMessage("Error: {0}", new object[] { StringUtil.cP(ex) }));
                LogMessage(message.ToString(), 1);
                throw;
            }
        }

        /// <summary>
        /// Same as QueryTables, for views and the "Views" property.
        /// </summary>
        private EvdeFen.Sql.TableInfo[] QueryViews(string catalog, string schema, string tableName) {
            TextBuilder message = new TextBuilder();
            message.Append(TraceMessages.FormatMessage("Executed table schema query: Table: [{0}],", new object[] { tableName }));
            long start = Clock.F();
            try {
                EvdeFen.Sql.IDataNode node = GetDataAccess();
                if (GetConnectionBool("cachemetadata", false)) {
                    node = new ChainedDataAccess((EvdeFen.Sql.IDataConnection)this, (EvdeFen.Sql.IDataAccess)node);
                }
                node = new TableFilterProxy((EvdeFen.Sql.IDataAccess)node, this);
                TypedList<EvdeFen.Sql.TableInfo> tables = new TypedList<EvdeFen.Sql.TableInfo>();
                EvdeFen.Sql.TableInfo[] info = null;
                info = ((EvdeFen.Sql.IDataAccess)node).GetViews(catalog, schema, tableName);
                bool upperCase = UsesUpperCaseIdentifiers();
                bool returnCatalog = GetConnectionBool("ReturnCatalog", true);
                bool returnSchema = GetConnectionBool("ReturnSchema", true);
                if (!(!upperCase && returnCatalog && returnSchema)) {
                    for (int i = 0; i < info.Length; i++) {
                        EvdeFen.Sql.TableInfo item = info[i];
                        string catalogValue = item.GetCatalogName();
                        string schemaValue = item.GetSchemaName();
                        string name = item.GetTableName();
                        if (!returnCatalog) {
                            catalogValue = null;
                        }
                        if (!returnSchema) {
                            schemaValue = null;
                        }
                        if (upperCase) {
                            catalogValue = NormalizeIdentifier(catalogValue);
                            schemaValue = NormalizeIdentifier(schemaValue);
                            name = NormalizeIdentifier(name);
                        }
                        EvdeFen.Sql.TableInfo copy = new EvdeFen.Sql.TableInfo(catalogValue, schemaValue, name, item.GetTableType(), item.GetProperties(), item.GetRemark(), item.GetIsHidden(), item.GetExtraInfo());
                        tables.Add(copy);
                    }
                    info = tables.ToArrayOf(typeof(EvdeFen.Sql.TableInfo));
                }
                long end = Clock.F();
                message.Append(" ").Append(TraceMessages.FormatMessage("Success: {0} results ({1} ms).", new object[] { info.Length, end - start }));
                LogMessage(message.ToString(), 1);
                return info;
            }
            catch (Exception ex) {
                message.Append(" ").Append(TraceMessages.FormatMessage("Error: {0}", new object[] { StringUtil.cP(ex) }));
                LogMessage(message.ToString(), 1);
                throw;
            }
        }

        /// <summary>
        /// Unlike QueryTables, this caches inside: a hit skips the data access, and on a miss the
        /// renamed result is saved, a null result being saved as an empty array. Logging and
        /// rethrowing follow QueryTables.
        /// </summary>
        private EvdeFen.Sql.SpInfo[] QueryProcedures(string catalog, string schema, string procedureName) {
            TextBuilder message = new TextBuilder();
            message.Append(TraceMessages.FormatMessage("Executed procedure schema query: [{0}],", new object[] { procedureName }));
            long start = Clock.F();
            try {
                EvdeFen.Sql.IDataNode node = GetDataAccess();
                EvdeFen.Sql.SpInfo[] info = null;
                if (GetConnectionBool("cachemetadataprocedures", ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.CacheMetadataProcedures, true))) {
                    cacheManager.ResetCache();
                    string catalogToCheck = null;
                    string schemaToCheck = null;
                    if (ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false)) {
                        catalogToCheck = catalog;
                    }
                    else {
                        catalogToCheck = GetCatalogName();
                    }
                    if (ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false)) {
                        schemaToCheck = schema;
                    }
                    else {
                        schemaToCheck = GetSchemaName();
                    }
                    info = cacheManager.GetProcedures(new EvdeFen.Sql.SchemaInfo(catalogToCheck, schemaToCheck, null), procedureName);
                }
                if (info == null) {
                    if (GetConnectionBool("cachemetadata", false)) {
                        node = new ChainedDataAccess((EvdeFen.Sql.IDataConnection)this, (EvdeFen.Sql.IDataAccess)node);
                    }
                    TypedList<EvdeFen.Sql.SpInfo> procedures = new TypedList<EvdeFen.Sql.SpInfo>();
                    info = ((EvdeFen.Sql.IDataAccess)node).GetProcedures(catalog, schema, procedureName);
                    bool upperCase = UsesUpperCaseIdentifiers();
                    bool returnCatalog = GetConnectionBool("ReturnCatalog", true);
                    bool returnSchema = GetConnectionBool("ReturnSchema", true);
                    if (!(!upperCase && returnCatalog && returnSchema)) {
                        for (int i = 0; i < info.Length; i++) {
                            EvdeFen.Sql.SpInfo item = info[i];
                            string catalogValue = item.GetCatalogName();
                            string schemaValue = item.GetSchemaName();
                            string name = item.GetProcedureName();
                            if (!returnCatalog) {
                                catalogValue = null;
                            }
                            if (!returnSchema) {
                                schemaValue = null;
                            }
                            if (upperCase) {
                                catalogValue = NormalizeIdentifier(catalogValue);
                                schemaValue = NormalizeIdentifier(schemaValue);
                                name = NormalizeIdentifier(name);
                            }
                            EvdeFen.Sql.SpInfo copy = new EvdeFen.Sql.SpInfo(catalogValue, schemaValue, name, item.GetProcedureType(), item.GetDescription(), item.GetExtraInfo());
                            procedures.Add(copy);
                        }
                        info = procedures.ToArrayOf(typeof(EvdeFen.Sql.SpInfo));
                    }
                    if (GetConnectionBool("cachemetadataprocedures", ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.CacheMetadataProcedures, true))) {
                        if (info == null) {
                            info = new EvdeFen.Sql.SpInfo[0];
                        }
                        cacheManager.SaveProcedures(catalog, schema, procedureName, info);
                    }
                }
                long end = Clock.F();
                message.Append(" ").Append(TraceMessages.FormatMessage("Success: {0} results ({1} ms).", new object[] { info.Length, end - start }));
                LogMessage(message.ToString(), 1);
                return info;
            }
            catch (Exception ex) {
                message.Append(" ").Append(TraceMessages.FormatMessage("Error: {0}", new object[] { StringUtil.cP(ex) }));
                LogMessage(message.ToString(), 1);
                throw;
            }
        }

        /// <summary>
        /// A null catalog or schema falls back to the connection's own, so cache keys for null
        /// arguments match the current catalog and schema.
        /// </summary>
        private EvdeFen.Sql.SqlTable CreateSqlTable(string catalog, string schema, string table) {
            EvdeFen.Sql.SqlTable sqlTable = new EvdeFen.Sql.SqlTable(catalog != null ? catalog : GetCatalogName(), schema != null ? schema : GetSchemaName(), table);
            return sqlTable;
        }

        /// <summary>
        /// Expands a catalog and schema request into concrete SchemaInfo pairs according to what
        /// the provider supports. In multi modes a null argument is first replaced by the "catalog"
        /// or "schema" property when set. Example: both supported, catalog null with no property,
        /// schema "dbo": one pair per catalog from GetCatalogNames, each with "dbo". Errors become
        /// ConnectionException.
        /// </summary>
        private TypedList<EvdeFen.Sql.SchemaInfo> GetSchemaList(string catalog, string schema) {
            TypedList<EvdeFen.Sql.SchemaInfo> schemas = new TypedList<EvdeFen.Sql.SchemaInfo>();
            bool multipleCatalogs = ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false);
            bool multipleSchemas = ConfigReader.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false);
            if (multipleCatalogs && catalog == null && !string.IsNullOrEmpty(GetConnectionProperty("catalog"))) {
                catalog = GetConnectionProperty("catalog");
            }
            if (multipleSchemas && schema == null && !string.IsNullOrEmpty(GetConnectionProperty("schema"))) {
                schema = GetConnectionProperty("schema");
            }
            try {
                if (multipleCatalogs && multipleSchemas) {
                    string[] catalogs;
                    if (catalog != null) {
                        catalogs = new string[] {
                            catalog
                        };
                    }
                    else {
                        catalogs = GetCatalogNames();
                    }
                    if (catalogs != null && catalogs.Length > 0) {
                        // No schema named: every schema of every catalog, via GetSchemas2.
                        if (schema == null) {
                            for (int c = 0; c < catalogs.Length; c++) {
                                EvdeFen.Sql.SchemaInfo[] found = GetSchemas2(catalogs[c]);
                                if (found != null) {
                                    for (int i = 0; i < found.Length; i++) {
                                        schemas.Add(found[i]);
                                    }
                                }
                            }
                        }
                        else {
                            for (int c = 0; c < catalogs.Length; c++) {
                                schemas.Add(new EvdeFen.Sql.SchemaInfo(catalogs[c], schema, null));
                            }
                        }
                    }
                }
                else if (multipleCatalogs && !multipleSchemas) {
                    // Catalogs only: one pair per known catalog when none is named, each with the
                    // schema as passed.
                    if (catalog == null) {
                        string[] catalogs = GetCatalogNames();
                        for (int c = 0; catalogs != null && c < catalogs.Length; c++) {
                            schemas.Add(new EvdeFen.Sql.SchemaInfo(catalogs[c], schema, null));
                        }
                    }
                    else {
                        schemas.Add(new EvdeFen.Sql.SchemaInfo(catalog, schema, null));
                    }
                }
                else if (!multipleCatalogs && multipleSchemas) {
                    // Schemas only: all schemas via GetSchemas2(null) when none is named.
                    if (schema == null) {
                        EvdeFen.Sql.SchemaInfo[] found = GetSchemas2(null);
                        if (found != null) {
                            for (int i = 0; i < found.Length; i++) {
                                schemas.Add(found[i]);
                            }
                        }
                    }
                    else {
                        schemas.Add(new EvdeFen.Sql.SchemaInfo(catalog, schema, null));
                    }
                }
                else {
                    // Neither supported: a single pair with the arguments as given, nulls
                    // included.
                    schemas.Add(new EvdeFen.Sql.SchemaInfo(catalog, schema, null));
                }
            }
            catch (Exception ex) {
                throw new MelmeTro.MIRORELException("ConnectionException", MimeCodecException.GetExceptionText(ex));
            }
            return schemas;
        }

        /// <summary>
        /// Parsed from the full connection string; any failure gives a default CacheConfig.
        /// </summary>
        public CacheConfig GetSchemaOptions() {
            CacheConfig config;
            try {
                config = CacheConfig.ParseConfig(GetConnectionString(false));
            }
            catch (Exception) {
                config = new CacheConfig();
            }
            return config;
        }

        /// <summary>
        /// Copies each column with a new ordinal from 0, keeping names, aliases, types and
        /// description, setting the seven flag arguments to constants with only the fourth true,
        /// and dropping the reference. A null source gives an empty collection.
        /// </summary>
        private static ColumnInfoCollection ToPlainColumns(ColumnInfoCollection source) {
            TypedList<EvdeFen.Sql.ColumnInfo> list = new TypedList<EvdeFen.Sql.ColumnInfo>();
            if (source != null) {
                for (int num = 0; num < source.Count(); num++) {
                    EvdeFen.Sql.ColumnInfo k = source.GetAt(num);
                    EvdeFen.Sql.ColumnInfo p = new EvdeFen.Sql.ColumnInfo(
                            num,
                            k.GetId(),
                            k.GetCatalogName(),
                            k.GetSchemaName(),
                            k.GetTableName(),
                            k.GetTableAlias(),
                            k.GetColumnName(),
                            k.GetColumnAlias(),
                            k.GetDataType(),
                            k.GetColumnSize(),
                            k.GetPrecision(),
                            k.GetScale(),
                            k.GetDataTypeName(),
                            false,
                            false,
                            false,
                            true,
                            false,
                            false,
                            false,
                            k.GetDescription(),
                            null,
                            k.GetExtraInfo());
                    list.Add(p);
                }
            }
            return new ColumnInfoCollection(list.ToArray());
        }

        /// <summary>
        /// The key is the GetPathPart form of name; a null value removes an existing entry instead
        /// of storing null.
        /// </summary>
        private static void SetCacheOption(ObjectHashtable options, string name, string value) {
            string key = MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 816, 775);
            if (value == null) {
                if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(options, key, 846, 881)) {
                    options.RemoveAndReturn(key);
                }
            }
            else {
                options.Put(key, value);
            }
        }

        /// <summary>
        /// Returned as a decimal string; the read and increment run under SyncLock, so two calls
        /// never get the same id.
        /// </summary>
        internal static string NextConnectionId() {
            string uniqueId = "";
            lock (SyncLock) {
                uniqueId = string.Concat("", nextConnectionNumber++);
            }
            return uniqueId;
        }

        /// <summary>
        /// FolderResolver runs first; a result starting with "~" is then passed to ResolveHomePath
        /// and replaced only when that gives non-null. Null and "" come back unchanged.
        /// </summary>
        internal static string ResolveLocationPath(string path) {
            if (path != null && path.Length > 0) {
                path = FolderResolver.ResolveFolderPath(path);
                if (path[0] == '~') {
                    string home = ResolveHomePath(path);
                    if (home != null) {
                        path = home;
                    }
                }
                return path;
            }
            return path;
        }

        private static string ResolveHomePath(string path) {
            return null;
        }
    }
}
