/*
 * Keeps a local cache database in step with query results and runs queries against that cache. It
 * opens a shared connection, makes the cache table's schema match an incoming statement, then
 * inserts or updates rows inside a change set. All mutable state lives in the context object: the
 * QueryConnection in context.parser, the row-command builder in context.emitter, the options in
 * context.writer, a count of open connections in context.Offset, and the change-set flags isRoot
 * and isDirty. Callers run StartCaching, then ApplyInsert, ApplyUpdate or ApplyResultSet for each
 * row, then FinishChangeSet, which closes the transaction and releases the connection. The schema
 * helpers each pair OpenConnection with CloseConnection, so the connection stays open until the
 * outermost user is done.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Xml.Serialization;
using System.Windows.Forms;
using MelmeTro;
using EvdeFen.Sql;
namespace Asn1Codec
{
    /// <summary>
    /// Implements both the data-access and data-node interfaces. The metadata lookups, isolation
    /// level, PrepareQuery and GetNext return fixed empty values, while caching, schema sync and
    /// command execution do the real work.
    /// </summary>
    public class CacheDataAccess : IDataAccess, IDataNode
    {

        /// <summary>
        /// Severity codes. The Log calls below pass bare numbers: 1 matches ErrorSeverity, 2
        /// matches WarningSeverity and 4 matches InfoSeverity.
        /// </summary>
        internal const int ErrorSeverity = 1;

        internal const int WarningSeverity = 2;

        internal const int InfoSeverity = 4;

        /// <summary>
        /// Priority codes rise from 1 (low) to 4 (critical).
        /// </summary>
        internal const int LowPriority = 1;

        internal const int MediumPriority = 2;

        internal const int HighPriority = 3;

        internal const int CriticalPriority = 4;
        /// <summary>
        /// This lock is static, so one object is shared by every instance in the process.
        /// AlterColumn, ModifyColumn and DropTable hold it while they change table structure, so
        /// two instances never run those statements at the same moment.
        /// </summary>
        private static object schemaLock = new object();
        /// <summary>
        /// The target table of the active change set. StartCaching sets it, FinishChangeSet clears
        /// it first, and EnsureChangeSet rejects row writes while it is null.
        /// </summary>
        private EvdeFen.Sql.SqlTable currentTable = null;
        private int batchSize = 5000;

        public bool KeepConnectionOpen;

        public ConnectionBase4 Logger;

        public BatchProcessor ConfigOverride;
        internal static string[] JsonFunctionNames = new string[] {
            "JSON_EXTRACT",
            "JSON_AVG",
            "JSON_COUNT",
            "JSON_MAX",
            "JSON_MIN",
            "JSON_SUM"
        };
        /// <summary>
        /// Copied from the constructor argument; the same value is also handed to the
        /// QueryConnection there.
        /// </summary>
        private string providerName;
        /// <summary>
        /// The number of rows written in the current transaction. CheckTransactionSize counts it up
        /// and resets it to zero each time it commits a batch.
        /// </summary>
        private int pendingRowCount = 0;
        /// <summary>
        /// Holds whatever SetParent stored; GetParent returns it unchanged.
        /// </summary>
        private EvdeFen.Sql.IDataNode parent;

        /// <summary>
        /// When true, StartCaching opens no transaction, FinishChangeSet closes none, and
        /// CheckTransactionSize never splits batches.
        /// </summary>
        public bool Detached = false;
        /// <summary>
        /// Shared state for every method: connection wrapper, mapper, emitter, options, current
        /// statement, change-set flags, open count and log label.
        /// </summary>
        private MimePartWriter.WriteContext context = new MimePartWriter.WriteContext();

        /// <summary>
        /// Uses database type CacheDbType.a, a fresh default CacheConfig and no provider name.
        /// </summary>
        public CacheDataAccess(string driver, string connectionString)
            : this(driver, connectionString, CacheDbType.a, new CacheConfig(), (string)null)
        {
        }

        /// <summary>
        /// Same as the full constructor with a null provider name.
        /// </summary>
        public CacheDataAccess(string driver, string connectionString, CacheDbType dbType, CacheConfig config)
            : this(driver, connectionString, dbType, config, (string)null)
        {
        }

        /// <summary>
        /// Checks both strings first, then builds the connection, applies the options and creates
        /// the first row-command builder.
        /// </summary>
        public CacheDataAccess(string driver, string connectionString, CacheDbType dbType, CacheConfig config, string providerName)
        {
            string value;
            // Sets the open count to zero and marks the instance as not nested. Both are needed
            // for CloseConnection to count down and finally release the connection.
            context.Offset = 0;
            context.isNested = false;
            KeepConnectionOpen = true;
            context.Headers = new TypedHashtable<string, TypedList<string>>();
            // A placeholder config keeps context.writer non-null until ApplyOptions below replaces
            // it with the caller's config.
            context.writer = new CacheConfig();
            pendingRowCount = 0;
            Detached = false;
            value = driver;
            // A null driver, or one whose measured length is not above zero, is rejected before
            // any connection object is built.
            if (value != null && ValueHelper.MeasureStringLength<string>(value, 649, 668) > 0)
            {
            }
            else
            {
                throw ErrorFactory2.Y("CacheException", "No driver for the cache database was configured. Set this with the CacheDriver property.", new object[0]);
            }
            value = connectionString;
            // The connection string gets the same null-or-empty rejection as the driver.
            if (value != null && ValueHelper.MeasureStringLength<string>(value, 553, 572) > 0)
            {
            }
            else
            {
                throw ErrorFactory2.Y("CacheException", "The connection string to the cache was not configured. Set this with the CacheConnection property.", new object[0]);
            }
            // The connection wrapper must exist before ApplyOptions, because ApplyOptions reads
            // the dialect through context.parser. Swapping these two lines would make ApplyOptions
            // fail on a null parser.
            context.parser = (new QueryConnection(driver, connectionString, dbType, config, providerName));
            ApplyOptions(config);
            // This builder is bound to this instance. StartCaching replaces it with a fresh one
            // for each change set.
            context.emitter = new CachedRowCommands(this);
            this.providerName = providerName;
        }

        /// <summary>
        /// Returns null until SetConnection has supplied a mapper; after that it forwards the
        /// mapper's option set.
        /// </summary>
        public DbOption GetDbOption()
        {
            object rv;
            bool noConnection = context.mapper == null;
            if (noConnection)
            {
                rv = null;
            }
            else
            {
                rv = context.mapper.GetDbOption();
            }
            return (DbOption)rv;
        }

        /// <summary>
        /// The explicit cast throws InvalidCastException for any connection that is not an
        /// ApiServerConnectionBase. A null connection passes the cast and leaves the mapper null.
        /// ExecuteQuery's non-meta path calls the mapper, so it needs this method called first with
        /// a real connection.
        /// </summary>
        public void SetConnection(IDataConnection connection)
        {
            CacheDataAccess self = this;
            IDataConnection apiConnection = (ApiServerConnectionBase)connection;
            self.context.mapper = apiConnection as ApiServerConnectionBase;
        }

        /// <summary>
        /// Reads isDirty, the flag that SetAutoCommit writes and StartCaching sets from its
        /// autoCommit argument.
        /// </summary>
        public bool GetAutoCommit()
        {
            bool rv;
            rv = context.isDirty;
            return rv;
        }

        /// <summary>
        /// Passes the flag to EnsureTransaction when a connection exists, then stores it in
        /// isDirty. FinishChangeSet later treats a true isDirty as a reason to commit, even when
        /// its own commit argument is false.
        /// </summary>
        public void SetAutoCommit(bool autoCommit)
        {
            bool noConnection;
            noConnection = context.parser == null;
            if (!noConnection)
            {
                context.parser.EnsureTransaction(autoCommit);
            }
            CacheDataAccess self = this;
            bool value = autoCommit;
            self.context.isDirty = value;
        }

        /// <summary>
        /// Delegates to SetAutoCommit(true), so it also sets isDirty.
        /// </summary>
        public void BeginTransaction()
        {
            SetAutoCommit(true);
        }

        /// <summary>
        /// Uses CloseTransaction, the same call FinishChangeSet makes on its commit path.
        /// </summary>
        public void CommitTransaction()
        {
            context.parser.CloseTransaction();
        }

        /// <summary>
        /// Uses CloseTransactionSafe, the call FinishChangeSet makes when neither commit nor
        /// isDirty is set.
        /// </summary>
        public void RollbackTransaction()
        {
            context.parser.CloseTransactionSafe();
        }

        /// <summary>
        /// The isolation level reads as 0, and SetIsolationLevel ignores its argument.
        /// </summary>
        public int GetIsolationLevel()
        {
            return 0;
        }

        public void SetIsolationLevel(int level)
        {
        }

        public void Reset()
        {
        }

        /// <summary>
        /// The catalog, schema, table, view, column, index, procedure and parameter lookups all
        /// return empty arrays. Callers that browse metadata through this interface therefore see
        /// nothing in the cache.
        /// </summary>
        public string[] GetCatalogs()
        {
            return (new string[0]);
        }

        public SchemaInfo[] GetSchemas(string catalog)
        {
            return (new SchemaInfo[0]);
        }

        public TableInfo[] GetTables(string catalog, string schema, string table)
        {
            return (new TableInfo[0]);
        }

        public TableInfo[] GetViews(string catalog, string schema, string view)
        {
            return (new TableInfo[0]);
        }

        public ColumnInfo[] GetColumns(string catalog, string schema, string table)
        {
            return (new ColumnInfo[0]);
        }

        public IndexInfo[] GetIndexes(string catalog, string schema, string table)
        {
            return (new IndexInfo[0]);
        }

        public SpInfo[] GetProcedures(string catalog, string schema, string procedure)
        {
            return (new SpInfo[0]);
        }

        public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
        {
            return (new SpParameterInfo[0]);
        }

        /// <summary>
        /// Always returns null; queries run only through ExecuteQuery.
        /// </summary>
        public IResultSet PrepareQuery(SQLQuery query)
        {
            object rv = null;
            return rv as IResultSet;
        }

        /// <summary>
        /// Runs a parsed query against the cache and returns a result set. Meta queries go straight
        /// to a reader. Other queries are first normalized on a clone, then either read or, when
        /// they are plain statements, executed for a row count.
        /// </summary>
        public IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int behavior)
        {
            object rv;
            // Re-applies the stored options before each query, so the dialect's identifier-case
            // and date settings come from context.writer again.
            CacheConfig options = GetOptions();
            ApplyOptions(options);
            ISqlCloneable parsed = query.GetQuery();
            IComparable queryText = ((SqlParser)parsed).GetOriginal();
            object resultSet;
            object reader;
            object builder;
            object dbOption;
            object clone;
            object visitor;
            ISerializable error;
            object statement;
            object schemas;
            object table;
            FormulaLookup formulas;
            object resolver;
            int rowsAffected;
            object result;
            // A meta query takes the short path: its inner query runs with no normalization, no
            // schema lookup and no formula handling.
            bool flag = ((SqlParser)parsed).GetMetaQuery() != null;
            if (flag)
            {
                // KeyInfo is OR-ed into the caller's behavior so the reader also reports column
                // and key information.
                reader = ExecuteReader(((parsed as SqlParser).GetMetaQuery().GetQuery()), (CommandBehavior)behavior | CommandBehavior.KeyInfo, parameters);
                resultSet = new dbops.RealDbSingleResultSet((IDataReader)reader, -1, (dbops.RealDbDataAccess)null);
                ((dbops.RealDbSingleResultSet)resultSet).SetMetaDataIsReliable(false);
                result = (IResultSet)resultSet;
            }
            else
            {
                // Builds an option set with SourceResolvesFunctions and SourceResolvesAliases
                // turned on, for the column visitor below.
                builder = new DbOptionBuilder();
                ((DbOptionBuilder)builder).Config(DbOptions.SourceResolvesFunctions, true);
                ((DbOptionBuilder)builder).Config(DbOptions.SourceResolvesAliases, true);
                dbOption = (builder as DbOptionBuilder).Build();
                try
                {
                    // The visitor rewrites a clone, so the checks further down still read the
                    // untouched original parse. The rewritten clone is formatted by the cache
                    // connection, and that text replaces queryText.
                    clone = (SqlParser)((SqlParser)parsed).Clone();
                    visitor = new ColumnVisitor((SqlParser)clone, new ServerFunctionResolver(), (DbOption)dbOption);
                    (visitor as ColumnVisitor).Modify(clone as SqlParser);
                    queryText = context.parser.FormatStatement(clone as SqlParser);
                }
                catch (Exception ex)
                {
                    // On any normalization failure the error is logged at level 1 and queryText
                    // keeps the original text, so the query still runs, just unnormalized.
                    error = ex;
                    string message = "Normalizing '{0}' query is failed. Error:{1}.";
                    Array messageArgs = (new string[2]);
                    ((string[])messageArgs)[0] = (queryText as string);
                    ((string[])messageArgs)[1] = OperationDispatcher.GetExceptionMessage<Exception>((error as Exception), '¸', 151);
                    Log(StringUtil.FM(message, (string[])((object)messageArgs)), 1);
                }
                // flag is true only when the query is not pass-through and has no select,
                // get-deleted, meta or memory part. Such a statement runs as a non-query and
                // returns an EmptyResultSet carrying its row count. If any one of those parts is
                // present, or the mapper reports pass-through, it runs as a reader.
                flag = !(context.mapper.IsPassthroughQuery()) && ((SqlParser)parsed).GetSelect() == null && ((SqlParser)parsed).GetGetDeleted() == null && ((SqlParser)parsed).GetMetaQuery() == null && ((parsed as SqlParser).GetMemoryQuery()) == null;
                if (!flag)
                {
                    reader = ExecuteReader((string)queryText, (CommandBehavior)behavior | CommandBehavior.KeyInfo, parameters);
                    statement = ((parsed as SqlParser).GetStatement());
                    // Column schemas read from the live reader for the statement's table feed both
                    // the asterisk expansion and the formula resolver below.
                    schemas = dbops.RealDbSingleResultSet.GetSchemas(reader as IDataReader, ((SqlParser)parsed).GetStatement(), ((parsed as SqlParser).GetStatement()).GetTableName());
                    flag = ((parsed as SqlParser).GetSelect() != null && ((parsed as SqlParser).GetSelect()).IsAsteriskQuery());
                    if (flag)
                    {
                        // For a select-star query, the statement is replaced by a select expanded
                        // from those schemas, so the result set sees explicit columns.
                        statement = (AsteriskExpander.ExpandParser(((SqlParser)parsed), (schemas as TypedHashtable<string, ColumnInfoCollection>), null)).GetSelect();
                    }
                    resultSet = new dbops.RealDbSingleResultSet((IDataReader)reader, (statement as SqlStatement), -1, (dbops.RealDbDataAccess)null);
                    flag = ((SqlParser)parsed).GetSelect() != null;
                    if (flag)
                    {
                        // Falls back to an empty-named SqlTable when statement is not an
                        // SqlStatement, so the catalog, schema and name reads below have an object
                        // to work on.
                        table = statement is SqlStatement ? ((SqlStatement)statement).GetTable() : new SqlTable("");
                        // Formula columns are collected from the original statement. Only when
                        // some are found does the resolver fill in their metadata and wrap the
                        // result set in a NumberParser.
                        formulas = new FormulaColumnScanner(context.mapper);
                        ((FormulaColumnScanner)formulas).CollectFormulas(((SqlParser)parsed).GetStatement());
                        flag = ((FormulaColumnScanner)formulas).HasFormulas();
                        if (flag)
                        {
                            resolver = new ColumnMetadataResolver(context.mapper, (FormulaLookup)(FormulaColumnScanner)formulas, ((table as SqlTable).GetCatalog()), ((SqlTable)table).GetSchema(), ((table as SqlTable).GetValidName()), (schemas as TypedHashtable<string, ColumnInfoCollection>));
                            (resolver as ColumnMetadataResolver).Visit(statement as SqlStatement);
                            resultSet = new NumberParser(resultSet as IResultSet, (SqlStatement)statement, context.mapper, true);
                        }
                    }
                    result = (resultSet as IResultSet);
                }
                else
                {
                    // The statement is logged at level 4, and its affected-row count becomes the
                    // empty result's count.
                    rowsAffected = this.ExecuteNonQuery(queryText as string, parameters);
                    result = new EmptyResultSet(rowsAffected);
                }
            }
            rv = (result as IResultSet);
            return (IResultSet)rv;
        }

        /// <summary>
        /// Does nothing; connection problems surface on Connect or OpenConnection.
        /// </summary>
        public void TestConnection()
        {
        }

        /// <summary>
        /// Opens the connection without touching the open count. OpenConnection calls this and then
        /// sets the count itself.
        /// </summary>
        public void Connect()
        {
            context.parser.Open();
        }

        /// <summary>
        /// Disposes the connection wrapper. CloseConnection calls this when the count runs out, and
        /// ForceClose calls it unconditionally.
        /// </summary>
        public void Disconnect()
        {
            context.parser.Dispose();
        }

        /// <summary>
        /// There is no next node, so this returns null.
        /// </summary>
        public IDataAccess GetNext()
        {
            IDataNode rv = null;
            return rv as IDataAccess;
        }

        public void SetParent(IDataNode node)
        {
            parent = node;
        }

        public IDataNode GetParent()
        {
            object rv;
            rv = parent;
            return (IDataNode)rv;
        }

        /// <summary>
        /// StartCaching with the schema check switched on.
        /// </summary>
        public void CacheStatement(SqlTable table, SqlStatement statement, ColumnInfo[] columns, bool alterSchema, bool autoCommit)
        {
            StartCaching(table, statement, columns, alterSchema, autoCommit, false);
        }

        /// <summary>
        /// Begins a change set: records the statement and table, opens the connection, syncs the
        /// schema, starts a transaction and arms a fresh row-command builder.
        /// </summary>
        public void StartCaching(SqlTable table, SqlStatement statement, ColumnInfo[] columns, bool alterSchema, bool autoCommit, bool skipSchemaCheck)
        {
            // isRoot marks a change set in progress. A second StartCaching before FinishChangeSet
            // clears it throws, so change sets never nest on one instance.
            bool flag = !context.isRoot;
            if (flag)
            {
            }
            else
            {
                throw ErrorFactory2.Y("CacheException", "Cannot cache until the previous caching operation has completed.", new object[0]);
            }
            CacheDataAccess self = this;
            ISqlCloneable cloneable = statement;
            self.context.statement = (SqlStatement)cloneable;
            currentTable = table;
            // This open adds one to the count and is balanced by the CloseConnection in
            // FinishChangeSet. Because of it, the open/close pairs inside SyncSchema never bring
            // the count to zero, and the connection survives until the change set ends.
            OpenConnection();
            flag = skipSchemaCheck;
            if (flag)
            {
            }
            else
            {
                // When skipSchemaCheck is true, the table is used as it is: no existence check, no
                // create and no alter.
                SyncSchema(table, context.statement, columns, alterSchema);
            }
            flag = Detached;
            if (flag)
            {
            }
            else
            {
                // Only an attached instance starts a transaction here; a detached one writes
                // without one.
                context.parser.EnsureTransaction(false);
            }
            CacheDataAccess active = this;
            bool isActive = true;
            // isRoot is set only after schema sync and transaction start have succeeded, so a
            // failure above leaves the instance free for another StartCaching.
            active.context.isRoot = isActive;
            CacheDataAccess owner = this;
            // A fresh command builder for each change set; FinishChangeSet releases its commands.
            object commands = new CachedRowCommands(this);
            owner.context.emitter = (CachedRowCommands)commands;
            CacheDataAccess target = this;
            bool value = autoCommit;
            target.context.isDirty = value;
        }

        /// <summary>
        /// Set by StartCaching and cleared by FinishChangeSet, so it is null outside a change set.
        /// </summary>
        public SqlStatement GetCurrentStatement()
        {
            ISqlElement rv;
            rv = context.statement;
            return rv as SqlStatement;
        }

        /// <summary>
        /// Stores the config as context.writer. Each identifier-case setting is pushed to the
        /// dialect only when its matching ...Set flag is true, so an unset option leaves the
        /// dialect's current value in place. The invalid-date setting is applied every time.
        /// </summary>
        internal void ApplyOptions(CacheConfig options)
        {
            CacheDataAccess self = this;
            bool value;
            bool flag;
            object config = options;
            self.context.writer = config as CacheConfig;
            flag = context.writer.UpperCaseIdentifiersSet;
            if (flag)
            {
                value = context.writer.StoresUpperCaseIdentifiersEnabled;
                context.parser.GetDialect().GetRebuildOptions().SetStoresUpperCaseIdentifiers(value);
            }
            flag = context.writer.LowerCaseIdentifiersSet;
            if (flag)
            {
                value = context.writer.StoresLowerCaseIdentifiersEnabled;
                context.parser.GetDialect().GetRebuildOptions().SetStoresLowercaseIdentifiers(value);
            }
            context.parser.GetDialect().SetEnabled(context.writer.ReplaceInvalidDatesEnabled);
        }

        internal CacheConfig GetOptions()
        {
            object rv;
            rv = context.writer;
            return (CacheConfig)rv;
        }

        /// <summary>
        /// Non-null only between StartCaching and FinishChangeSet.
        /// </summary>
        public SqlTable GetCurrentTable()
        {
            object rv;
            rv = currentTable;
            return rv as SqlTable;
        }

        /// <summary>
        /// Ends the change set begun by StartCaching. The finally block resets the flags and closes
        /// the connection even when closing the transaction throws.
        /// </summary>
        public void FinishChangeSet(bool commit)
        {
            object error;
            bool flag;
            try
            {
                // Cleared first, so EnsureChangeSet rejects further row writes even if the
                // transaction close below fails.
                currentTable = null;
                // Transactions are closed only for an active, attached change set.
                flag = !context.isRoot || Detached;
                if (!flag)
                {
                    // The commit path runs when commit is true or isDirty is set. For example,
                    // commit false with isDirty true still calls CloseTransaction; only commit
                    // false with isDirty false takes CloseTransactionSafe.
                    flag = !commit && !context.isDirty;
                    if (!flag)
                    {
                        context.parser.CloseTransaction();
                    }
                    else
                    {
                        context.parser.CloseTransactionSafe();
                    }
                }
            }
            finally
            {
                // Errors from ReleaseCommands are caught and dropped, so the flags and connection
                // below are still reset.
                flag = context.emitter == null;
                if (flag)
                {
                }
                else
                {
                    try
                    {
                        context.emitter.ReleaseCommands();
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                }
                // Resetting isRoot lets a new StartCaching begin, and this CloseConnection
                // balances the one opened in StartCaching.
                CacheDataAccess active = this;
                bool isActive = false;
                active.context.isRoot = isActive;
                CacheDataAccess owner = this;
                object noStatement = null;
                owner.context.statement = noStatement as SqlStatement;
                CloseConnection();
            }
        }

        /// <summary>
        /// A counted open. Only a call that finds the connection closed connects, builds the log
        /// label and logs at level 4; every call then adds one to context.Offset. For example, two
        /// calls on a closed connection connect once and leave Offset at 2.
        /// </summary>
        public virtual void OpenConnection()
        {
            bool isOpen = !(context.parser.IsClosed());
            Array messageArgs;
            System.Collections.Generic.IEnumerable<char> label;
            int count;
            if (isOpen)
            {
            }
            else
            {
                Connect();
                CacheDataAccess self = this;
                // The label joins the dialect's cached provider name with a value taken from the
                // connection string, placed in brackets. It tags the open, release and close log
                // lines.
                label = ParameterHandlerBase.ConcatStrings<string, string, string, string>((context.parser.GetDialect().GetProviderNameCached()), "[", StringUtil.cG(context.parser.GetConnectionString()), "]", 'Ņ', 364);
                self.context.label = (label as string);
                string message = "Opening connection: {0}.";
                messageArgs = (new string[1]);
                ((string[])messageArgs)[0] = (this.context.label);
                this.Log(StringUtil.FM(message, (string[])messageArgs), 4);
                CacheDataAccess owner = this;
                // The count restarts from zero on every fresh connect, so a count left over from a
                // connection that Disconnect closed directly does not carry over.
                count = 0;
                owner.context.Offset = count;
            }
            CacheDataAccess target = this;
            int openCount = target.context.Offset + 1;
            target.context.Offset = openCount;
        }

        /// <summary>
        /// Counts down one open and disposes the connection only when the count reaches zero or
        /// below. It does nothing when the connection is already closed or isNested is true. For
        /// example, with Offset 2 the first call leaves 1 and keeps the connection, and the second
        /// reaches 0, disconnects and logs at level 4.
        /// </summary>
        public virtual void CloseConnection()
        {
            bool flag = context.parser.IsClosed();
            if (flag)
            {
            }
            else
            {
                flag = !(context.isNested);
                if (!flag)
                {
                    return;
                }
                CacheDataAccess self = this;
                int remaining;
                Array messageArgs;
                int openCount = (remaining = context.Offset - 1);
                self.context.Offset = openCount;
                flag = remaining > 0;
                if (flag)
                {
                }
                else
                {
                    Disconnect();
                    string message = "Releasing connection: {0}.";
                    messageArgs = (new string[1]);
                    ((string[])messageArgs)[0] = (this.context.label);
                    this.Log(StringUtil.FM(message, (string[])messageArgs), 4);
                }
            }
        }

        /// <summary>
        /// Ignores the count: a live connection is logged at level 2, its count is set to zero and
        /// it is disposed. Later CloseConnection calls then find it closed and do nothing.
        /// </summary>
        public virtual void ForceClose()
        {
            bool flag = context.parser == null || context.parser.IsClosed();
            if (flag)
            {
            }
            else
            {
                string message = "Closing connection: {0}.";
                Array messageArgs = (new string[1]);
                ((string[])messageArgs)[0] = (this.context.label);
                this.Log(StringUtil.FM(message, (string[])messageArgs), 2);
                CacheDataAccess self = this;
                int count = 0;
                self.context.Offset = count;
                Disconnect();
            }
        }

        internal QueryConnection GetConnection()
        {
            object rv;
            rv = context.parser;
            return (QueryConnection)rv;
        }

        /// <summary>
        /// The text reader at log level 2.
        /// </summary>
        public virtual IDataReader ExecuteReader(string query, CommandBehavior behavior, QueryParameterCollection parameters)
        {
            return ExecuteReaderWithFlags(query, behavior, parameters, 2);
        }

        /// <summary>
        /// Converts the parameters, then logs the query at the level the caller chose and returns
        /// the connection's open reader.
        /// </summary>
        public virtual IDataReader ExecuteReaderWithFlags(string query, CommandBehavior behavior, QueryParameterCollection parameters, int level)
        {
            IDisposable reader;
            reader = ExecuteReaderCore(query, behavior, ConvertParameters(parameters), level);
            return reader as IDataReader;
        }

        /// <summary>
        /// PrepareReader executes the command, and the reader is fetched from the connection
        /// afterwards.
        /// </summary>
        private IDataReader ExecuteReaderCore(string query, CommandBehavior behavior, TypedList<QueryParameter2> parameters, int level)
        {
            PrepareReader(query, behavior, parameters, level);
            IDisposable reader;
            reader = context.parser.GetReader();
            return (IDataReader)reader;
        }

        /// <summary>
        /// Runs a stored procedure rather than command text. The log line is written before the
        /// open check, so a closed connection still logs the attempt and then throws a plain
        /// Exception.
        /// </summary>
        public virtual IDataReader ExecuteRawReader(string procedure, CommandBehavior behavior, QueryParameterCollection parameters)
        {
            object converted = ConvertParameters(parameters);
            Log(BuildQueryLogMessage(procedure, (TypedList<QueryParameter2>)converted), 2);
            IDataReader reader;
            bool flag = !(context.parser.IsClosed());
            if (flag)
            {
            }
            else
            {
                throw new Exception("You must first connect.");
            }
            context.parser.PrepareStoredProcedure(procedure);
            context.parser.SetCommandBehavior(behavior);
            // Parameters are bound in list order. The enumerator is disposed in finally even if
            // binding one parameter throws.
            object enumerator = (converted as TypedList<QueryParameter2>).GetTypedEnumerator();
            try
            {
                while ((enumerator as TypedEnumerator<QueryParameter2>).MoveNext())
                {
                    Object parameter;
                    parameter = ((enumerator as TypedEnumerator<QueryParameter2>).Current);
                    context.parser.AddParameterItem((QueryParameter2)parameter);
                }
            }
            finally
            {
                flag = ((enumerator as TypedEnumerator<QueryParameter2>) == null);
                if (flag)
                {
                }
                else
                {
                    ((IDisposable)(enumerator as TypedEnumerator<QueryParameter2>)).Dispose();
                }
            }
            context.parser.ExecuteReader();
            reader = context.parser.GetReader();
            return reader;
        }

        /// <summary>
        /// Logs at level 4 through ExecuteStatement and returns the affected-row count.
        /// </summary>
        public virtual int ExecuteNonQuery(string query, QueryParameterCollection parameters)
        {
            int rowsAffected;
            rowsAffected = ExecuteStatement(query, ConvertParameters(parameters));
            return rowsAffected;
        }

        /// <summary>
        /// Copies each QueryParameter into a QueryParameter2, carrying its data type cast to
        /// DbType, its original value and its name. A null collection gives an empty list rather
        /// than null. The reader paths rely on that, because they enumerate the list without a null
        /// check.
        /// </summary>
        private TypedList<QueryParameter2> ConvertParameters(QueryParameterCollection parameters)
        {
            object list = new TypedList<QueryParameter2>();
            object parameter;
            object converted;
            object rv;
            bool flag = !(parameters == null);
            if (flag)
            {
            }
            else
            {
                rv = (list as TypedList<QueryParameter2>);
                return (TypedList<QueryParameter2>)rv;
            }
            object enumerator = parameters.GetEnumerator();
            try
            {
                while (((enumerator as SqlCollectionEnum<QueryParameter>).MoveNext()))
                {
                    parameter = ((enumerator as SqlCollectionEnum<QueryParameter>).Current);
                    converted = new QueryParameter2((DbType)((parameter as QueryParameter).GetDataType()), ((parameter as QueryParameter).GetOriginalValue()));
                    (converted as QueryParameter2).SetName(((QueryParameter)parameter).GetName());
                    (list as TypedList<QueryParameter2>).Add((converted as QueryParameter2));
                }
                rv = (list as TypedList<QueryParameter2>);
            }
            finally
            {
                flag = ((enumerator as SqlCollectionEnum<QueryParameter>) == null);
                if (flag)
                {
                }
                else
                {
                    ((IDisposable)(enumerator as SqlCollectionEnum<QueryParameter>)).Dispose();
                }
            }
            return (TypedList<QueryParameter2>)rv;
        }


        /// <summary>
        /// Resolves the type name in two ParameterBinder steps, with a Type in between.
        /// </summary>
        protected internal DbType GetDbType(string typeName)
        {
            MemberInfo type = ParameterBinder.U(typeName);
            DbType dbType;
            dbType = ParameterBinder.M((type as Type));
            return dbType;
        }

        /// <summary>
        /// Text statements through this entry point log at level 4.
        /// </summary>
        private int ExecuteStatement(string query, TypedList<QueryParameter2> parameters)
        {
            return ExecuteStatementWithLevel(query, parameters, 4);
        }

        /// <summary>
        /// Logs first, so the statement is recorded even if the connection turns out to be closed.
        /// A null parameter list is allowed here, unlike the reader paths. The affected-row count
        /// is read from the connection after execution.
        /// </summary>
        private int ExecuteStatementWithLevel(string query, TypedList<QueryParameter2> parameters, int level)
        {
            Log(BuildQueryLogMessage(query, parameters), level);
            object parameter;
            int rowsAffected;
            bool flag = !(context.parser.IsClosed());
            if (flag)
            {
            }
            else
            {
                throw ErrorFactory2.Y("ExecuteException", "You must first connect.", new object[0]);
            }
            context.parser.PrepareCommand(query, false);
            flag = parameters == null;
            if (flag)
            {
            }
            else
            {
                object enumerator = parameters.GetTypedEnumerator();
                try
                {
                    while ((enumerator as TypedEnumerator<QueryParameter2>).MoveNext())
                    {
                        parameter = ((enumerator as TypedEnumerator<QueryParameter2>).Current);
                        context.parser.AddParameterItem((parameter as QueryParameter2));
                    }
                }
                finally
                {
                    flag = ((enumerator as TypedEnumerator<QueryParameter2>) == null);
                    if (flag)
                    {
                    }
                    else
                    {
                        ((IDisposable)(enumerator as TypedEnumerator<QueryParameter2>)).Dispose();
                    }
                }
            }
            context.parser.Execute();
            rowsAffected = context.parser.GetRowsAffected();
            return rowsAffected;
        }

        /// <summary>
        /// Like ExecuteStatementWithLevel, but runs a prepared DbCommand from the row-command
        /// builder; query is used only for the level-4 log line.
        /// </summary>
        private int ExecuteCommand(System.Data.Common.DbCommand command, string query, TypedList<QueryParameter2> parameters)
        {
            this.Log(BuildQueryLogMessage(query, parameters), 4);
            object parameter;
            int rowsAffected;
            bool flag = !(context.parser.IsClosed());
            if (flag)
            {
            }
            else
            {
                throw ErrorFactory2.Y("ExecuteException", "You must first connect.", new object[0]);
            }
            context.parser.SetCommand(command);
            flag = parameters == null;
            if (flag)
            {
            }
            else
            {
                object enumerator = parameters.GetTypedEnumerator();
                try
                {
                    while ((enumerator as TypedEnumerator<QueryParameter2>).MoveNext())
                    {
                        parameter = ((enumerator as TypedEnumerator<QueryParameter2>).Current);
                        context.parser.AddParameterItem((parameter as QueryParameter2));
                    }
                }
                finally
                {
                    flag = ((enumerator as TypedEnumerator<QueryParameter2>) == null);
                    if (flag)
                    {
                    }
                    else
                    {
                        ((IDisposable)(enumerator as TypedEnumerator<QueryParameter2>)).Dispose();
                    }
                }
            }
            context.parser.Execute();
            rowsAffected = context.parser.GetRowsAffected();
            return rowsAffected;
        }

        /// <summary>
        /// Runs a prepared command as a reader and leaves it open on the connection. Callers read
        /// it with ReadRow and then call ResetReader, as RowExists and UpdateRow do. parameters
        /// must not be null, because it is enumerated without a check.
        /// </summary>
        private void ExecuteCommandReaderWithLevel(DbCommand command, string query, CommandBehavior behavior, TypedList<QueryParameter2> parameters, int level)
        {
            Log(BuildQueryLogMessage(query, parameters), level);
            object parameter;
            bool flag = !(context.parser.IsClosed());
            if (flag)
            {
            }
            else
            {
                throw ErrorFactory2.Y("ExecuteException", "You must first connect.", new object[0]);
            }
            context.parser.SetCommand(command);
            context.parser.SetCommandBehavior(behavior);
            object enumerator = parameters.GetTypedEnumerator();
            try
            {
                while (((TypedEnumerator<QueryParameter2>)enumerator).MoveNext())
                {
                    parameter = (enumerator as TypedEnumerator<QueryParameter2>).Current;
                    context.parser.AddParameterItem((parameter as QueryParameter2));
                }
            }
            finally
            {
                flag = ((enumerator as TypedEnumerator<QueryParameter2>) == null);
                if (flag)
                {
                }
                else
                {
                    ((IDisposable)(enumerator as TypedEnumerator<QueryParameter2>)).Dispose();
                }
            }
            context.parser.ExecuteReader();
        }
        /// <summary>
        /// Command readers through this entry point log at level 2.
        /// </summary>
        private void ExecuteCommandReader(DbCommand command, string query, CommandBehavior behavior, TypedList<QueryParameter2> parameters)
        {
            ExecuteCommandReaderWithLevel(command, query, behavior, parameters, 2);
        }

        /// <summary>
        /// Forwards the count from the connection's last execution.
        /// </summary>
        public int GetRowsAffected()
        {
            return context.parser.GetRowsAffected();
        }

        /// <summary>
        /// Shared setup for text readers: log, require an open connection, prepare the text, set
        /// the behavior, bind the parameters, execute. ExecuteReaderCore fetches the reader
        /// afterwards.
        /// </summary>
        private void PrepareReader(string query, CommandBehavior behavior, TypedList<QueryParameter2> parameters, int level)
        {
            this.Log(BuildQueryLogMessage(query, parameters), level);
            object parameter;
            bool flag = !(context.parser.IsClosed());
            if (flag)
            {
            }
            else
            {
                throw ErrorFactory2.Y("ExecuteException", "You must first connect.", new object[0]);
            }
            context.parser.PrepareCommand(query, false);
            context.parser.SetCommandBehavior(behavior);
            object enumerator = parameters.GetTypedEnumerator();
            try
            {
                while ((enumerator as TypedEnumerator<QueryParameter2>).MoveNext())
                {
                    parameter = ((enumerator as TypedEnumerator<QueryParameter2>).Current);
                    context.parser.AddParameterItem((QueryParameter2)parameter);
                }
            }
            finally
            {
                flag = ((enumerator as TypedEnumerator<QueryParameter2>) == null);
                if (flag)
                {
                }
                else
                {
                    ((IDisposable)(enumerator as TypedEnumerator<QueryParameter2>)).Dispose();
                }
            }
            context.parser.ExecuteReader();
        }

        /// <summary>
        /// Builds one log line with the query in brackets, adding an Args part only when there is
        /// at least one parameter. Each parameter prints as name='value', separated by commas; a
        /// missing name is built from "p" and the parameter's 1-based position, and a null value
        /// prints as NULL. For example, parameters a (set) and b (null) add a='…',b='NULL'.
        /// </summary>
        private string BuildQueryLogMessage(string query, TypedList<QueryParameter2> parameters)
        {
            object message;
            message = (new TextBuilder());
            TextBuilder builder = (message as TextBuilder);
            string @as = "Executing cache query: [{0}]";
            bool first;
            object arguments;
            int index;
            object parameter;
            System.Collections.IEnumerable name;
            System.Collections.IEnumerable value;
            System.IComparable text;
            object formatArgs;
            formatArgs = (new object[1]);
            ((object[])formatArgs)[0] = query;
            builder.Append(TraceMessages.FormatMessage(@as, (object[])formatArgs));
            bool flag = parameters == null || (parameters.GetCount() <= 0);
            if (flag)
            {
            }
            else
            {
                first = true;
                arguments = (new TextBuilder());
                index = 1;
                // index runs from 1 to the count so it can serve as the 1-based position in
                // generated names, while Get reads index - 1.
                while (index <= parameters.GetCount())
                {
                    flag = first;
                    if (flag)
                    {
                    }
                    else
                    {
                        (arguments as TextBuilder).Append(",");
                    }
                    parameter = parameters.Get((index - 1));
                    name = (parameter as QueryParameter2).GetName() == null ? ColumnVisitor.ConcatToString<object, object>("p", index, 252, 176) : ((QueryParameter2)parameter).GetName();
                    value = ((QueryParameter2)parameter).GetParameterValue() == null ? "NULL" : ValueHelper2.ConvertToString<object>((parameter as QueryParameter2).GetParameterValue(), '\u0380', 931);
                    (arguments as TextBuilder).Append((name as string)).Append("=").Append("'").Append((value as string)).Append("'");
                    first = false;
                    index = index + 1;
                }
                TextBuilder summary = (message as TextBuilder).Append(" ");
                string argumentsFormat = "Args: [{0}].";
                formatArgs = (new object[1]);
                ((object[])formatArgs)[0] = ValueHelper2.ConvertToString<object>(arguments as TextBuilder, '\u001D', 62);
                summary.Append(TraceMessages.FormatMessage(argumentsFormat, (object[])formatArgs));
            }
            text = (message as TextBuilder).ToString();
            return (string)text;
        }

        /// <summary>
        /// Get-deleted statements skip schema work entirely. Otherwise an existing table is
        /// compared with the statement and possibly altered, and a missing table is created from
        /// columns.
        /// </summary>
        public void SyncSchema(SqlTable table, SqlStatement statement, ColumnInfo[] columns, bool alterSchema)
        {
            bool flag = statement is SqlGetDeletedStatement;
            if (flag)
            {
                return;
            }
            flag = this.TableExists(table);
            if (flag)
            {
                UpdateTableSchema(table, statement, columns, alterSchema);
            }
            else
            {
                CreateTable(table, columns);
            }
        }

        /// <summary>
        /// Doubles single quotes so a name can sit inside a SQL string literal. For example, O'Neil
        /// becomes O''Neil, and null stays null.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Probes the cache for the table inside its own open/close pair and turns every error into
        /// false.
        /// </summary>
        public bool TableExists(SqlTable table)
        {
            IDataRecord reader = null;
            bool exists = false;
            object dialect;
            ICloneable oracleQuery;
            IConvertible query;
            ISerializable error;
            bool rv;
            bool flag;
            try
            {
                try
                {
                    OpenConnection();
                    dialect = (GetConnection().GetDialect());
                    flag = (dialect as ConnectionProvider) is OracleSqlDialect;
                    if (flag)
                    {
                        // For Oracle, the table is looked up in USER_TABLES by its alias,
                        // normalized and quote-escaped. It exists only if a row comes back.
                        oracleQuery = MessageFormatter.y<string, string, string>("SELECT table_name FROM USER_TABLES WHERE table_name = '", EscapeLiteral(MelmeTro.unauth_rst.NormalizeName<string>(table.GetAlias(), 746, 700)), "'", '7', 27);
                        reader = ExecuteReaderWithFlags((oracleQuery as string), CommandBehavior.Default, (QueryParameterCollection)null, 4);
                        flag = (reader as IDataReader).Read();
                        if (flag)
                        {
                            exists = true;
                        }
                    }
                    else
                    {
                        // Other dialects select from the table with a condition that matches no
                        // rows. Getting past the execute without an exception is what marks the
                        // table as existing, so any failure, including a connection error, reads
                        // as a missing table.
                        query = MessageFormatter.y<string, string, string>("SELECT * FROM ", context.parser.GetTableName(table), " WHERE 0=1", 'ʚ', 694);
                        reader = ExecuteReaderWithFlags((query as string), CommandBehavior.Default, (QueryParameterCollection)null, 4);
                        exists = true;
                    }
                }
                catch (Exception ex)
                {
                    error = ex;
                    exists = false;
                }
            }
            finally
            {
                // Errors from closing the connection or the reader are swallowed so they cannot
                // change the result.
                try
                {
                    CloseConnection();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                flag = (reader as IDataReader) == null;
                if (flag)
                {
                }
                else
                {
                    try
                    {
                        (reader as IDataReader).Close();
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                }
            }
            rv = exists;
            return rv;
        }

        /// <summary>
        /// Builds one CREATE TABLE statement from columns and runs it at log level 2 inside an
        /// open/close pair. For example, key column id and plain column name give CREATE TABLE t
        /// (id &lt;type&gt;, name &lt;type&gt;, PRIMARY KEY (id)) when EnforcePrimaryKeysEnabled is
        /// set, and the same statement without the PRIMARY KEY part otherwise.
        /// </summary>
        private void CreateTable(SqlTable table, ColumnInfo[] columns)
        {
            OpenConnection();
            object statementText = (new TextBuilder());
            object primaryKeys = (new TextBuilder());
            (statementText as TextBuilder).Append("CREATE TABLE ").Append((context.parser.BuildTableName(table, false))).Append(" (");
            bool first = true;
            try
            {
                for (int index = 0; index < columns.Length; index++)
                {
                    System.IEquatable<string> alias;
                    System.IComparable typeName;
                    bool flag = first;
                    if (flag)
                    {
                    }
                    else
                    {
                        (statementText as TextBuilder).Append(", ");
                    }
                    alias = columns[index].GetColumnAlias();
                    // The type text comes from the connection's dialect and uses the column's key
                    // flag, data type, size, precision and scale.
                    typeName = context.parser.GetTypeSpecifier(columns[index].GetIsKey(), columns[index].GetDataType(), columns[index].GetColumnSize(), columns[index].GetPrecision(), columns[index].GetScale());
                    (statementText as TextBuilder).Append(ResultSetHelper.QuoteIdentifier(context.parser, (alias as string))).Append(" ").Append((typeName as string));
                    flag = columns[index].GetIsKey();
                    if (flag)
                    {
                        flag = (primaryKeys as TextBuilder).Length > 0;
                        if (flag)
                        {
                            (primaryKeys as TextBuilder).Append(", ");
                        }
                        (primaryKeys as TextBuilder).Append(ResultSetHelper.QuoteIdentifier(context.parser, (alias as string)));
                    }
                    first = false;
                }
                // The PRIMARY KEY part ends with two closing brackets: one for the key list and
                // one for the column list. With no key columns, or with enforcement off, only the
                // column list is closed.
                bool hasKeys = ((primaryKeys as TextBuilder).Length > 0) && (context.writer.EnforcePrimaryKeysEnabled);
                if (hasKeys)
                {
                    (statementText as TextBuilder).Append(", PRIMARY KEY (").Append(primaryKeys as TextBuilder).Append("))");
                }
                else
                {
                    (statementText as TextBuilder).Append(")");
                }
                ExecuteStatementWithLevel(ValueHelper2.ConvertToString<object>(statementText as TextBuilder, 'Ǎ', 494), (new TypedList<QueryParameter2>()), 2);
            }
            finally
            {
                CloseConnection();
            }
        }

        /// <summary>
        /// Applies the differences found by CompareSchema in three steps: drop old columns that a
        /// new one replaces, add new columns, then widen columns. Adding needs
        /// context.parser.CanTruncate() to be true. Dropping also needs alterSchema and
        /// context.parser.CanReadMetadata(). Widening needs alterSchema only.
        /// </summary>
        private void UpdateTableSchema(SqlTable table, SqlStatement statement, ColumnInfo[] columns, bool alterSchema)
        {
            object addedColumns = new TypedList<SqlColumn>();
            object removedColumns = new TypedList<string>();
            object resizedColumns = new TypedList<SqlColumn>();
            object statementColumns = statement.GetColumns();
            CompareSchema(table, statement, (addedColumns as TypedList<SqlColumn>), (removedColumns as TypedList<string>), (resizedColumns as TypedList<SqlColumn>));
            bool canAdd = ((addedColumns as TypedList<SqlColumn>).GetCount() > 0) && (context.parser.CanTruncate());
            bool canDrop = alterSchema && ((removedColumns as TypedList<string>).GetCount() > 0) && (context.parser.CanReadMetadata());
            bool canResize = alterSchema && ((resizedColumns as TypedList<SqlColumn>).GetCount() > 0);
            object enumerator;
            object innerEnumerator;
            SqlExpression column;
            System.IComparable columnName;
            System.Collections.IEnumerable removedName;
            ISqlElement addedColumn;
            int ordinal;
            object typeName;
            SqlExpression resizedColumn;
            System.Runtime.InteropServices._Exception error;
            bool flag;
            enumerator = (addedColumns as TypedList<SqlColumn>).GetTypedEnumerator();
            try
            {
                while ((enumerator as TypedEnumerator<SqlColumn>).MoveNext())
                {
                    column = (enumerator as TypedEnumerator<SqlColumn>).Current;
                    columnName = ((column as SqlColumn).GetMetadata().GetInfo().GetColumnName());
                    innerEnumerator = (removedColumns as TypedList<string>).GetTypedEnumerator();
                    try
                    {
                        while ((innerEnumerator as TypedEnumerator<string>).MoveNext())
                        {
                            removedName = (innerEnumerator as TypedEnumerator<string>).Current;
                            // A removed cached column is dropped only when dropping and adding are
                            // both allowed, its name and the added column's name compare equal
                            // after GetPathPart, and the added column is not a key. The inner loop
                            // stops at the first such drop.
                            flag = canDrop && canAdd && MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>((columnName as string), 17, 38), MelmeTro.includes.infoModal_rst.GetPathPart<string>((removedName as string), 664, 687), 334, 307) && !((column as SqlColumn).GetMetadata().GetInfo().GetIsKey());
                            if (flag)
                            {
                                DropColumn(table, (removedName as string));
                                break;
                            }
                        }
                    }
                    finally
                    {
                        flag = ((innerEnumerator as TypedEnumerator<string>) == null);
                        if (flag)
                        {
                        }
                        else
                        {
                            ((IDisposable)(innerEnumerator as TypedEnumerator<string>)).Dispose();
                        }
                    }
                }
            }
            finally
            {
                flag = ((enumerator as TypedEnumerator<SqlColumn>) == null);
                if (flag)
                {
                }
                else
                {
                    ((IDisposable)(enumerator as TypedEnumerator<SqlColumn>)).Dispose();
                }
            }
            try
            {
                // With alterSchema false, any addable new column fails the sync. This throw sits
                // inside the try, so the catch below turns it into the "Unable to alter the table
                // schema" error.
                flag = alterSchema || !canAdd;
                if (flag)
                {
                }
                else
                {
                    throw ErrorFactory2.Y("EnsureSchemaException", "Unable to cache data. The table schema has been modified.", new object[0]);
                }
                flag = !canAdd;
                if (flag)
                {
                }
                else
                {
                    enumerator = (addedColumns as TypedList<SqlColumn>).GetTypedEnumerator();
                    try
                    {
                        while ((enumerator as TypedEnumerator<SqlColumn>).MoveNext())
                        {
                            addedColumn = (enumerator as TypedEnumerator<SqlColumn>).Current;
                            // The added column's position in the statement's column list selects
                            // the matching entry in columns for its type, so columns must line up
                            // with the statement by index. A column not found there (ordinal -1)
                            // is skipped.
                            ordinal = (statementColumns as SqlCollection<SqlColumn>).IndexOf((addedColumn as SqlColumn));
                            flag = ordinal > -1;
                            if (flag)
                            {
                                typeName = context.parser.GetTypeSpecifier(columns[ordinal].GetIsKey(), (columns[ordinal].GetDataType()), (columns[ordinal].GetColumnSize()), (columns[ordinal].GetPrecision()), (columns[ordinal].GetScale()));
                                AddColumn(table, ((addedColumn as SqlColumn).GetAlias()), (typeName as string));
                            }
                        }
                    }
                    finally
                    {
                        flag = ((enumerator as TypedEnumerator<SqlColumn>) == null);
                        if (flag)
                        {
                        }
                        else
                        {
                            ((IDisposable)(enumerator as TypedEnumerator<SqlColumn>)).Dispose();
                        }
                    }
                }
                flag = !canResize;
                if (flag)
                {
                }
                else
                {
                    enumerator = (resizedColumns as TypedList<SqlColumn>).GetTypedEnumerator();
                    try
                    {
                        while ((enumerator as TypedEnumerator<SqlColumn>).MoveNext())
                        {
                            resizedColumn = (enumerator as TypedEnumerator<SqlColumn>).Current;
                            // Key columns are never widened. Other columns get a type text rebuilt
                            // from the statement metadata's type name and size.
                            flag = (resizedColumn as SqlColumn).GetMetadata().GetInfo().GetIsKey();
                            if (flag)
                            {
                            }
                            else
                            {
                                ModifyColumn(table, ((resizedColumn as SqlColumn).GetAlias()), context.parser.FormatValueOf((resizedColumn as SqlColumn).GetMetadata().GetInfo().GetIsKey(), ((resizedColumn as SqlColumn)).GetMetadata().GetInfo().GetDataTypeName(), (resizedColumn as SqlColumn).GetMetadata().GetInfo().GetColumnSize()));
                            }
                        }
                    }
                    finally
                    {
                        flag = ((enumerator as TypedEnumerator<SqlColumn>) == null);
                        if (flag)
                        {
                        }
                        else
                        {
                            ((IDisposable)(enumerator as TypedEnumerator<SqlColumn>)).Dispose();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure here, including the schema-changed throw above, leaves as one
                // EnsureSchemaException whose message carries StringUtil.cP of the inner error.
                error = ex;
                string errorType = "EnsureSchemaException";
                string message = "Unable to alter the table schema. Error: {0}";
                object messageArgs = (new object[1]);
                ((object[])messageArgs)[0] = StringUtil.cP((Exception)error);
                throw ErrorFactory2.Y(errorType, message, (object[])messageArgs);
            }
        }

        /// <summary>
        /// Compares the cached table's columns, as read by ColumnMapper, with the statement's
        /// columns and fills the three lists. It returns 1 when columns were added, -1 when some
        /// were only removed, and 0 otherwise. For example, a cache with a, b and a statement with
        /// b, c give added [c], removed [a] and result 1. Type mismatches are logged at level 1 but
        /// not queued.
        /// </summary>
        internal int CompareSchema(SqlTable table, SqlStatement statement, TypedList<SqlColumn> addedColumns, TypedList<string> removedColumns, TypedList<SqlColumn> resizedColumns)
        {
            OpenConnection();
            object cachedNames;
            object mapper;
            bool isSqlite;
            int index;
            object cachedColumn;
            SqlExpression column;
            object info;
            object dataTypeName;
            int dataType;
            int expectedSize;
            object cachedTypeName;
            object columns;
            System.Collections.IEnumerable alias;
            bool found;
            object cachedName;
            int rv;
            object enumerator;
            object[] messageArgs;
            bool flag;
            try
            {
                cachedNames = new TypedList<string>();
                mapper = new ColumnMapper(this, table);
                isSqlite = (context.parser.GetDialect() is SqliteDialect);
                index = 0;
                while (index < (mapper as ColumnMapper).GetColumnCount())
                {
                    cachedColumn = (mapper as ColumnMapper).GetColumn(index);
                    (cachedNames as TypedList<string>).Add(((ColumnMapper.ColumnInfo2)cachedColumn).GetName());
                    enumerator = statement.GetColumns().GetEnumerator();
                    try
                    {
                        while (((enumerator as SqlCollectionEnum<SqlColumn>)).MoveNext())
                        {
                            column = ((enumerator as SqlCollectionEnum<SqlColumn>).Current);
                            info = ((column as SqlColumn).GetMetadata().GetInfo());
                            // For each cached column, the statement columns whose alias matches
                            // its name under StringUtil.ru are checked for type and size.
                            flag = StringUtil.ru(((ColumnMapper.ColumnInfo2)cachedColumn).GetName(), ((column as SqlColumn).GetAlias()));
                            if (flag)
                            {
                                dataTypeName = ((info as ColumnInfo).GetDataTypeName());
                                dataType = ((info as ColumnInfo).GetDataType());
                                // The expected size scales the statement's size by CharacterWidth.
                                // For example, size 50 with width 2 expects 100.
                                expectedSize = ((info as ColumnInfo).GetColumnSize()) * context.writer.CharacterWidth;
                                cachedTypeName = context.parser.FormatValueOf((info as ColumnInfo).GetIsKey(), (dataTypeName as string), ((cachedColumn as ColumnMapper.ColumnInfo2).GetSize()));
                                // The types agree when the type codes are equal, or when the
                                // formatted type name or the raw type name passes the HasPrefix
                                // check against the cached display name, with both sides taken
                                // through GetPathPart.
                                flag = dataType == ((ColumnMapper.ColumnInfo2)cachedColumn).GetTypeCode() || (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>((cachedTypeName as string), 329, 382), MelmeTro.includes.infoModal_rst.GetPathPart<string>((cachedColumn as ColumnMapper.ColumnInfo2).GetDisplayName(), 493, 474), 583, 623) || MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>((dataTypeName as string), 454, 497), MelmeTro.includes.infoModal_rst.GetPathPart<string>((cachedColumn as ColumnMapper.ColumnInfo2).GetDisplayName(), 460, 507), 966, 1006));
                                if (!flag)
                                {
                                    string mismatchMessage = "Column {0} datatype '{1}' does not match the datatype found in the cache.";
                                    messageArgs = new object[2];
                                    messageArgs[0] = (column as SqlColumn).GetAlias();
                                    messageArgs[1] = (dataTypeName as string);
                                    Log(TraceMessages.FormatMessage(mismatchMessage, messageArgs), 1);
                                }
                                else
                                {
                                    // Only type code 16 is size-checked, and never on SQLite; a
                                    // cached size below expectedSize queues the column for
                                    // widening. Continuing the example, a cached size of 80 is
                                    // below 100, so the column is queued and logged.
                                    flag = dataType != 16 || ((ColumnMapper.ColumnInfo2)cachedColumn).GetSize() >= expectedSize || isSqlite;
                                    if (flag)
                                    {
                                    }
                                    else
                                    {
                                        resizedColumns.Add((column as SqlColumn));
                                        string sizeMessage = "Column {0} size ({1}) does not match the column size found in the cache ({2}).";
                                        messageArgs = new object[3];
                                        messageArgs[0] = (column as SqlColumn).GetAlias();
                                        messageArgs[1] = expectedSize;
                                        messageArgs[2] = ((ColumnMapper.ColumnInfo2)cachedColumn).GetSize();
                                        Log(TraceMessages.FormatMessage(sizeMessage, messageArgs), 1);
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        flag = ((enumerator as SqlCollectionEnum<SqlColumn>) == null);
                        if (flag)
                        {
                        }
                        else
                        {
                            ((IDisposable)(enumerator as SqlCollectionEnum<SqlColumn>)).Dispose();
                        }
                    }
                    index = index + 1;
                }
                // Statement columns with no case-insensitive match among the cached names count as
                // added.
                columns = statement.GetColumns();
                enumerator = ((columns as SqlCollection<SqlColumn>).GetEnumerator());
                try
                {
                    while (((enumerator as SqlCollectionEnum<SqlColumn>)).MoveNext())
                    {
                        column = ((enumerator as SqlCollectionEnum<SqlColumn>).Current);
                        alias = ((column as SqlColumn).GetAlias());
                        found = false;
                        index = 0;
                        while (index < (cachedNames as TypedList<string>).GetCount())
                        {
                            flag = PemEncodingHelper.EqualsIgnoreCase((cachedNames as TypedList<string>).Get(index), (alias as string));
                            if (flag)
                            {
                                found = true;
                                break;
                            }
                            index = index + 1;
                        }
                        flag = found;
                        if (flag)
                        {
                        }
                        else
                        {
                            Log(MessageFormatter.y<string, string, string>("The column [", (alias as string), "] has been added to the schema.", 'š', 333), 1);
                            addedColumns.Add((column as SqlColumn));
                        }
                    }
                }
                finally
                {
                    flag = ((enumerator as SqlCollectionEnum<SqlColumn>) == null);
                    if (flag)
                    {
                    }
                    else
                    {
                        ((IDisposable)(enumerator as SqlCollectionEnum<SqlColumn>)).Dispose();
                    }
                }
                // Cached names with no case-insensitive alias match in the statement count as
                // removed.
                object nameEnumerator;
                nameEnumerator = (cachedNames as TypedList<string>).GetTypedEnumerator();
                try
                {
                    while ((nameEnumerator as TypedEnumerator<string>).MoveNext())
                    {
                        cachedName = (nameEnumerator as TypedEnumerator<string>).Current;
                        found = false;
                        enumerator = ((columns as SqlCollection<SqlColumn>).GetEnumerator());
                        try
                        {
                            while (((enumerator as SqlCollectionEnum<SqlColumn>)).MoveNext())
                            {
                                column = (enumerator as SqlCollectionEnum<SqlColumn>).Current;
                                flag = PemEncodingHelper.EqualsIgnoreCase((cachedName as string), ((column as SqlColumn).GetAlias()));
                                if (flag)
                                {
                                    found = true;
                                    break;
                                }
                            }
                        }
                        finally
                        {
                            flag = ((enumerator as SqlCollectionEnum<SqlColumn>) == null);
                            if (flag)
                            {
                            }
                            else
                            {
                                ((IDisposable)(enumerator as SqlCollectionEnum<SqlColumn>)).Dispose();
                            }
                        }
                        flag = found;
                        if (flag)
                        {
                        }
                        else
                        {
                            Log(MessageFormatter.y<string, string, string>("The column [", (cachedName as string), "] is no longer a part of the schema.", 'ɦ', 586), 1);
                            removedColumns.Add((cachedName as string));
                        }
                    }
                }
                finally
                {
                    flag = ((nameEnumerator as TypedEnumerator<string>) == null);
                    if (flag)
                    {
                    }
                    else
                    {
                        ((IDisposable)(nameEnumerator as TypedEnumerator<string>)).Dispose();
                    }
                }
            }
            finally
            {
                CloseConnection();
            }
            // The result is worked out after the connection has been released, and added columns
            // take priority over removed ones.
            flag = (addedColumns.GetCount() > 0);
            if (flag)
            {
                rv = 1;
            }
            else
            {
                flag = (removedColumns.GetCount() > 0);
                if (flag)
                {
                    rv = -1;
                }
                else
                {
                    rv = 0;
                }
            }
            return rv;
        }

        /// <summary>
        /// Passes a null type, which AlterColumn does not need on the drop path.
        /// </summary>
        private void DropColumn(SqlTable table, string columnName)
        {
            AlterColumn(table, columnName, (string)null, true);
        }

        /// <summary>
        /// Adds one column with the given type text through AlterColumn.
        /// </summary>
        private void AddColumn(SqlTable table, string columnName, string typeName)
        {
            AlterColumn(table, columnName, typeName, false);
        }

        /// <summary>
        /// Builds ALTER TABLE &lt;table&gt; ADD &lt;column&gt; &lt;type&gt; or ALTER TABLE
        /// &lt;table&gt; DROP COLUMN &lt;column&gt;, with the names quoted by the dialect. It runs
        /// the statement at log level 4 while holding schemaLock and an open/close pair.
        /// </summary>
        private void AlterColumn(SqlTable table, string columnName, string typeName, bool drop)
        {
            System.Collections.Generic.IEnumerable<char> action = drop ? (" DROP COLUMN ") : (" ADD ");
            ICloneable statementText;
            object parts;
            parts = (new string[6]);
            ((string[])parts)[0] = "ALTER TABLE ";
            ((string[])parts)[1] = (context.parser.GetTableName(table));
            ((string[])parts)[2] = (action as string);
            ((string[])parts)[3] = (context.parser.QuoteIdentifier2(columnName));
            ((string[])parts)[4] = " ";
            ((string[])parts)[5] = (typeName);
            statementText = (MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings((parts as string[]), 488, 501));
            object lockObject;
            // The lock is entered through ItemForwarder.EnterLock and released by Monitor.Exit in
            // finally, so it is freed even when the statement fails.
            ItemForwarder.EnterLock<object>(lockObject = schemaLock, '˧', 655);
            try
            {
                OpenConnection();
                try
                {
                    ExecuteStatement(((string)statementText), (TypedList<QueryParameter2>)null);
                }
                finally
                {
                    CloseConnection();
                }
            }
            finally
            {
                System.Threading.Monitor.Exit((lockObject));
            }
        }

        /// <summary>
        /// Builds a column type change worded for the dialect. SQL Server, PostgreSQL and Access
        /// get ALTER and the rest get MODIFY; Oracle leaves out the COLUMN keyword; PostgreSQL adds
        /// TYPE. For example, PostgreSQL yields ALTER TABLE t ALTER COLUMN c TYPE &lt;type&gt;, and
        /// Oracle yields ALTER TABLE t MODIFY c &lt;type&gt;.
        /// </summary>
        private void ModifyColumn(SqlTable table, string columnName, string typeName)
        {
            object statementText = (new TextBuilder("ALTER TABLE "));
            (statementText as TextBuilder).Append((context.parser.GetTableName(table)));
            bool usesModify = !(context.parser.GetDialect() is SqlServerDialect2) && !(context.parser.GetDialect() is PostgresDialect) && !(context.parser.GetDialect() is AccessOleDbDialect);
            if (!usesModify)
            {
                (statementText as TextBuilder).Append(" ALTER");
            }
            else
            {
                (statementText as TextBuilder).Append(" MODIFY");
            }
            (statementText as TextBuilder).Append((context.parser.GetDialect() is OracleSqlDialect ? " " : " COLUMN "));
            (statementText as TextBuilder).Append(context.parser.QuoteIdentifier2(columnName));
            usesModify = context.parser.GetDialect() is PostgresDialect;
            if (usesModify)
            {
                (statementText as TextBuilder).Append(" TYPE");
            }
            (statementText as TextBuilder).Append(" ");
            (statementText as TextBuilder).Append(typeName);
            object lockObject;
            ItemForwarder.EnterLock<object>(lockObject = schemaLock, '\u009B', 243);
            try
            {
                OpenConnection();
                try
                {
                    // Runs at log level 2 under schemaLock, like the other schema-changing
                    // statements.
                    ExecuteStatementWithLevel(ValueHelper2.ConvertToString<object>((statementText as TextBuilder), 'Ȅ', 551), (TypedList<QueryParameter2>)null, 2);
                }
                finally
                {
                    CloseConnection();
                }
            }
            finally
            {
                System.Threading.Monitor.Exit((lockObject));
            }
        }

        /// <summary>
        /// Allowed only inside a change set. It empties currentTable within the change set's own
        /// transaction and connection.
        /// </summary>
        public void DeleteAllRows()
        {
            EnsureChangeSet();
            string format = "DELETE FROM {0}";
            System.IComparable statementText;
            object formatArgs;
            formatArgs = (new string[1]);
            ((string[])formatArgs)[0] = (context.parser.GetTableName(currentTable));
            statementText = StringUtil.FM(format, (string[])formatArgs);
            ExecuteStatement(((string)statementText), new TypedList<QueryParameter2>());
        }

        /// <summary>
        /// Holds schemaLock across both the existence check and the DROP, so no other schema change
        /// from this class can run between them. A missing table is left alone with no error.
        /// </summary>
        public void DropTable(SqlTable table)
        {
            object lockObject;
            ItemForwarder.EnterLock<object>(lockObject = schemaLock, 'ċ', 355);
            try
            {
                OpenConnection();
                try
                {
                    // TableExists opens and closes inside the open made here, so the connection
                    // stays open for the DROP.
                    bool exists = this.TableExists(table);
                    if (exists)
                    {
                        ExecuteStatement((MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("DROP TABLE ", context.parser.GetTableName(table), 961, 'ϸ')), (TypedList<QueryParameter2>)null);
                    }
                }
                finally
                {
                    CloseConnection();
                }
            }
            finally
            {
                System.Threading.Monitor.Exit((lockObject));
            }
        }

        /// <summary>
        /// Guards every row write. currentTable is non-null only between StartCaching and
        /// FinishChangeSet.
        /// </summary>
        private void EnsureChangeSet()
        {
            bool flag = !(currentTable == null);
            if (flag)
            {
            }
            else
            {
                throw ErrorFactory2.Y("EnsureChangeSetException", "Can only modify cache while in a changeset that is active", new object[0]);
            }
        }

        /// <summary>
        /// Splits long change sets into transactions of at most TransactionSizeLimit rows. It is
        /// skipped when detached or when the limit is zero or less. With limit 3, the first three
        /// calls raise the count to 3. The fourth commits, reopens a transaction, resets the count
        /// to 0 and raises it to 1, so that row starts the next batch.
        /// </summary>
        private void CheckTransactionSize()
        {
            bool flag = Detached || !(context.writer.TransactionSizeLimit > 0);
            if (flag)
            {
            }
            else
            {
                flag = pendingRowCount < context.writer.TransactionSizeLimit;
                if (flag)
                {
                }
                else
                {
                    context.parser.CloseTransaction();
                    this.Log(("Submitting Transaction: "), 2);
                    context.parser.EnsureTransaction(false);
                    pendingRowCount = 0;
                }
                pendingRowCount++;
            }
        }

        /// <summary>
        /// Needs an active change set and counts toward the transaction limit. It then runs the
        /// builder's insert command for the row, with the parameter list the builder returns after
        /// building it.
        /// </summary>
        public void ApplyInsert(IResultSet row)
        {
            EnsureChangeSet();
            CheckTransactionSize();
            IDisposable command = context.emitter.GetInsertCommand(row);
            object parameters = context.emitter.GetRows();
            ExecuteCommand(command as DbCommand, context.emitter.GetInsertSql(), (TypedList<QueryParameter2>)parameters);
        }

        /// <summary>
        /// Needs an active change set and counts toward the transaction limit. It then runs the
        /// command and SQL the builder returns from GetDeleteCommand and GetDeleteSql for this row.
        /// </summary>
        public void ApplyUpdate(IResultSet row)
        {
            EnsureChangeSet();
            CheckTransactionSize();
            System.ComponentModel.Component command = context.emitter.GetDeleteCommand(row);
            object parameters = context.emitter.GetRows();
            ExecuteCommand(command as DbCommand, context.emitter.GetDeleteSql(), (TypedList<QueryParameter2>)parameters);
        }

        /// <summary>
        /// Returns false without querying unless the builder's select command is a DbCommand and
        /// EnforcePrimaryKeysEnabled is set. So with enforcement off, ApplyResultSet always
        /// inserts.
        /// </summary>
        private bool RowExists(IResultSet row)
        {
            System.ComponentModel.Component command = context.emitter.GetSelectCommand(row);
            object parameters;
            bool exists;
            bool flag = (command is System.Data.Common.DbCommand) && (context.writer.EnforcePrimaryKeysEnabled);
            if (flag)
            {
            }
            else
            {
                exists = false;
                return exists;
            }
            parameters = context.emitter.GetRows();

            // The lookup is logged at level 5, and the reader stays open until ResetReader below.
            ExecuteCommandReaderWithLevel(((command as System.Data.Common.DbCommand)), context.emitter.GetSelectSql(), CommandBehavior.Default, (parameters as TypedList<QueryParameter2>), 5);
            try
            {
                // One successful read is enough; ResetReader runs in finally so the connection can
                // take the next command.
                exists = context.parser.ReadRow();
            }
            finally
            {
                context.parser.ResetReader();
            }
            return exists;
        }
        /// <summary>
        /// Needs an active change set and counts toward the transaction limit. With no changed
        /// columns reported, it runs the update as a non-query and returns the affected-row count.
        /// Otherwise it runs the update as a reader and returns 1 if a row comes back and 0 if none
        /// does.
        /// </summary>
        private int UpdateRow(IResultSet row)
        {
            EnsureChangeSet();
            CheckTransactionSize();
            IDisposable command = context.emitter.GetUpdateCommand(row);
            object parameters = context.emitter.GetRows();
            bool updated;
            int rv;
            bool flag = context.emitter.HasChangedColumns();
            if (flag)
            {
            }
            else
            {
                rv = ExecuteCommand((command as System.Data.Common.DbCommand), context.emitter.GetUpdateSql(), (TypedList<QueryParameter2>)parameters);
                return rv;
            }
            this.ExecuteCommandReader((command as System.Data.Common.DbCommand), context.emitter.GetUpdateSql(), CommandBehavior.Default, (parameters as TypedList<QueryParameter2>));
            updated = context.parser.ReadRow();
            context.parser.ResetReader();
            rv = updated ? 1 : 0;
            return rv;
        }

        /// <summary>
        /// Formats a parse with the same connection call that ExecuteQuery uses to normalize query
        /// text.
        /// </summary>
        public virtual string GetCachedQueryText(SqlParser parser)
        {
            return context.parser.FormatStatement(parser);
        }

        /// <summary>
        /// The statement text comes from context.parser.GetJoinCondition for the source and target
        /// tables, and runs inside an open/close pair.
        /// </summary>
        public void RenameTable(SqlTable source, SqlTable target)
        {
            OpenConnection();
            try
            {
                System.Collections.IEnumerable statementText = context.parser.GetJoinCondition(source, target);
                ExecuteStatement((statementText as string), (TypedList<QueryParameter2>)null);
            }
            finally
            {
                CloseConnection();
            }
        }

        /// <summary>
        /// Inserts or updates one row, depending on whether RowExists finds it. ApplyInsert and
        /// UpdateRow each repeat the change-set check and count the row toward the transaction
        /// limit.
        /// </summary>
        public void ApplyResultSet(IResultSet row)
        {
            EnsureChangeSet();
            bool missing = !(RowExists(row));
            if (missing)
            {
                ApplyInsert(row);
            }
            else
            {
                UpdateRow(row);
            }
        }

        /// <summary>
        /// Messages are dropped when no Logger is set; otherwise the message and level pass
        /// straight through.
        /// </summary>
        public void Log(string message, int level)
        {
            bool noLogger = Logger == null;
            if (noLogger)
            {
            }
            else
            {
                Logger.LogMessage(message, level);
            }
        }
    }
}
