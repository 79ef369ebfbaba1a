/*
 * Manages a cache database reached through a nug: it creates or alters cache tables to match a
 * statement schema, writes rows inside a change set, and runs queries against the cache. A change
 * set starts with o (or S), which takes a connection reference, can check the table schema, and
 * turns off auto-commit. Rows then go through f, K or m, and P ends the set by committing or
 * rolling back and releasing the reference. B and O count connection references in state.v, so
 * helpers such as N, j and CreateTable can open and release without closing a connection the
 * change set still holds. Most SQL passes through helpers that log the text and arguments through
 * i, refuse to run without a connection, bind the parameters and execute.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Threading;

namespace kwo170n
{
    internal partial class nuT : nvp, IObjectTreeNode
    {
        internal const int W = 1;
        internal const int dnk = 2;
        internal const int k = 4;
        internal const int y = 1;
        internal const int dnl = 2;
        internal const int dnm = 3;
        internal const int dnn = 4;
        /// <summary>
        /// Static, so AlterColumn, ModifyColumn and i(table) are serialized across every nuT
        /// instance, not only within one object.
        /// </summary>
        private static object syncRoot = new object();
        /// <summary>
        /// When true, O returns before decrementing the reference count, so the connection stays
        /// open; the constructor sets it false.
        /// </summary>
        private bool keepConnection;
        public bool dno;
        /// <summary>
        /// Log sink for i; while it is null every log message is dropped without error.
        /// </summary>
        public nvv R;
        public nig dnp;
        internal static string[] dnq = new string[]
        {
            "JSON_EXTRACT",
            "JSON_AVG",
            "JSON_COUNT",
            "JSON_MAX",
            "JSON_MIN",
            "JSON_SUM"
        };
        /// <summary>
        /// True from a successful o until P; o throws while it is set, so an instance runs at most
        /// one change set at a time.
        /// </summary>
        private bool caching;
        private nug database;
        /// <summary>
        /// Holds the value given to SetAutoCommit, but o overwrites it with its commit argument
        /// without telling the database, and P then commits when it is true even if P's own
        /// argument is false.
        /// </summary>
        private bool autoCommit;
        /// <summary>
        /// When set, o leaves the database's auto-commit alone, P neither commits nor rolls back,
        /// and CountBatchedChange does no batching.
        /// </summary>
        public bool KeepAutoCommit;
        /// <summary>
        /// Shared state: t is the change set's table (non-null marks an active set), d its schema,
        /// v the connection reference count, N the batch counter, Q the settings, w the row command
        /// builder, i the connection info, l the parent node and U the connection label used in
        /// logs.
        /// </summary>
        private RSO.aia state = new RSO.aia();

        public nuT(string driver, string connectionString) : this(driver, connectionString, nip.c, new niL(), null)
        {
        }

        public nuT(string driver, string connectionString, nip option, niL settings) : this(driver, connectionString, option, settings, null)
        {
        }

        /// <summary>
        /// State defaults are set before validation. The nug must exist before v runs, because v
        /// pushes the settings straight into it.
        /// </summary>
        public nuT(string driver, string connectionString, nip option, niL settings, string name)
        {
            this.state.t = null;
            this.state.v = 0;
            this.keepConnection = false;
            this.state.P = 5000;
            this.dno = true;
            this.dnr = new nn<string, ng<string>>();
            this.state.Q = new niL();
            this.state.N = 0;
            this.KeepAutoCommit = false;
            // Rejects a null driver, or one for which aR.h returns zero or less, before any nug is
            // created, so no database object exists after the throw.
            if (driver == null || aR.h<string>(driver, '˩', 'ʌ') <= 0)
            {
                throw ProviderMessages.T("CacheException", "No driver for the cache database was configured. Set this with the CacheDriver property.", new object[0]);
            }
            if (connectionString == null || aR.h<string>(connectionString, '˗', 'ʲ') <= 0)
            {
                throw ProviderMessages.T("CacheException", "The connection string to the cache was not configured. Set this with the CacheConnection property.", new object[0]);
            }
            this.database = new nug(driver, connectionString, option, settings, name);
            this.v(settings);
            // The row command builder gets this instance and is replaced again each time o starts
            // a change set.
            this.state.w = new nuj(this);
            this.state.h = name;
        }

        /// <summary>
        /// Returns null until SetConnection has supplied connection info.
        /// </summary>
        public DatabaseOptions GetDbOption()
        {
            object result;
            if (this.state.i == null)
            {
                result = null;
            }
            else
            {
                result = this.state.i.mS();
            }
            return (DatabaseOptions)result;
        }

        public void SetConnection(IConnectionInfo connection)
        {
            // The cast goes through object to nvL, so any IConnectionInfo that is not an nvL
            // throws InvalidCastException here. ExecuteQuery reads this value on its normalized
            // path, so it must be set before such queries run.
            this.state.i = (nvL)(object)connection;
        }

        public bool GetAutoCommit()
        {
            return this.autoCommit;
        }

        public void SetAutoCommit(bool value)
        {
            // The database is told first and the field is updated afterwards; with no database
            // only the field changes.
            if (this.database != null)
            {
                this.database.X(value);
            }
            this.autoCommit = value;
        }

        /// <summary>
        /// Calls SetAutoCommit(true) instead of opening an explicit transaction. CommitTransaction
        /// and RollbackTransaction call the database's m and w, the same calls P uses.
        /// </summary>
        public void BeginTransaction()
        {
            this.SetAutoCommit(true);
        }

        public void CommitTransaction()
        {
            this.database.m();
        }

        public void RollbackTransaction()
        {
            this.database.w();
        }

        /// <summary>
        /// The isolation level is fixed at 0, and SetIsolationLevel ignores its argument.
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
        /// This and the metadata methods below each return a new empty array, so the cache exposes
        /// no catalog, schema, table, column, index or procedure metadata through this node.
        /// </summary>
        public string[] GetCatalogs()
        {
            string[] result = new string[0];
            return result;
        }

        public SchemaDescription[] GetSchemas(string catalog)
        {
            SchemaDescription[] result = new SchemaDescription[0];
            return result;
        }

        public TableDescription[] GetTables(string catalog, string schema, string table)
        {
            TableDescription[] result = new TableDescription[0];
            return result;
        }

        public TableDescription[] GetViews(string catalog, string schema, string view)
        {
            TableDescription[] result = new TableDescription[0];
            return result;
        }

        public ColumnDescription[] GetColumns(string catalog, string schema, string table)
        {
            ColumnDescription[] result = new ColumnDescription[0];
            return result;
        }

        public ESv[] GetIndexes(string catalog, string schema, string table)
        {
            ESv[] result = new ESv[0];
            return result;
        }

        public ProcedureDescription[] GetProcedures(string catalog, string schema, string procedure)
        {
            ProcedureDescription[] result = new ProcedureDescription[0];
            return result;
        }

        public ProcedureParameterDescription[] GetProcedureParameters(string catalog, string schema, string procedure)
        {
            ProcedureParameterDescription[] result = new ProcedureParameterDescription[0];
            return result;
        }

        /// <summary>
        /// Returns no cursor; results come only from ExecuteQuery.
        /// </summary>
        public IResultCursor PrepareQuery(ESa statement)
        {
            IResultCursor result = null;
            return result;
        }

        /// <summary>
        /// Returns one of three results: a cursor over raw SQL from FM, a cursor over the
        /// normalized SQL (possibly wrapped in nHY), or an nBB holding an affected-row count.
        /// </summary>
        public IResultCursor ExecuteQuery(ESa statement, StatementParameterList parameters, int behavior)
        {
            // Pushes the current settings object into the database again before each query, so
            // changes made to it since the last push take effect.
            niL settings = this.N();
            this.v(settings);
            EFX query = (EFX)statement.y();
            string sql = query.C() as string;
            IResultCursor result;
            // When FM() supplies raw text, that text runs verbatim and normalization is skipped.
            // The cursor marks its metadata as unreliable because no statement schema is applied.
            if (query.FM() != null)
            {
                // The int behavior is cast to CommandBehavior and ORed with KeyInfo, so the
                // provider also returns key-column information. A behavior of 0 (Default) becomes
                // KeyInfo alone.
                IDataReader reader = this.f(query.FM().a(), (CommandBehavior)behavior | CommandBehavior.KeyInfo, parameters);
                object resultSet = new dbops.RealDbSingleResultSet(reader, -1, (dbops.RealDbDataAccess)null);
                ((dbops.RealDbSingleResultSet)resultSet).SetMetaDataIsReliable(false);
                result = (IResultCursor)resultSet;
            }
            else
            {
                // Options Rs and RV are set on a fresh OptionSet before normalization.
                // Normalization works on the object nY returns, and the database renders it back
                // to SQL through DD.
                OptionSet options = new OptionSet();
                options.a(OptionKey.Rs, true);
                options.a(OptionKey.RV, true);
                DatabaseOptions dbOptions = (DatabaseOptions)options.v();
                try
                {
                    EFX normalized = (EFX)query.nY();
                    njF normalizer = new njF(normalized, new nuY(), dbOptions);
                    normalizer.O(normalized);
                    sql = this.database.DD(normalized) as string;
                }
                catch (Exception ex)
                {
                    this.i(StringTools.RO("Normalizing '{0}' query is failed. Error:{1}.", new string[]
                    {
                        sql,
                        EYR.T<Exception>(ex, 145, 'ñ')
                    }), 1);
                }
                // Takes the reader path when the connection info's w() is true or the query has an
                // a, Fj, FM or Fu part. Otherwise the statement runs as a non-query, and only its
                // affected count comes back, wrapped in nBB.
                if (this.state.i.w() || query.a() != null || query.Fj() != null || query.FM() != null || query.Fu() != null)
                {
                    IDataReader reader = this.f(sql, (CommandBehavior)behavior | CommandBehavior.KeyInfo, parameters);
                    ERE schema = (ERE)query.Q();
                    // The schemas are read from the live reader. When query.a() reports Q(), the
                    // statement schema is rebuilt from them through nLw, so the cursor describes
                    // what the reader actually returns.
                    nn<string, npw> schemas = dbops.RealDbSingleResultSet.GetSchemas(reader, query.Q(), query.Q().E()) as nn<string, npw>;
                    if (query.a() != null && query.a().Q())
                    {
                        schema = (ERE)nLw.i(query, schemas, null).a();
                    }
                    object resultSet = new dbops.RealDbSingleResultSet(reader, schema, -1, (dbops.RealDbDataAccess)null);
                    // With an a part present, an nua checker inspects the query. Only when r() is
                    // true is an nwu writer prepared from the table's y, v and P and the read
                    // schemas, and the cursor wrapped in nHY. A null schema gives a StatementTable
                    // with an empty name.
                    if (query.a() != null)
                    {
                        StatementTable table = schema == null ? new StatementTable("") : (StatementTable)schema.nk();
                        nua checker = new nua(this.state.i);
                        checker.S(query.Q());
                        if (checker.r())
                        {
                            nwu writer = new nwu(this.state.i, (nHT)checker, table.y(), table.v(), table.P(), schemas);
                            writer.kt(schema);
                            resultSet = new nHY((IResultCursor)resultSet, schema, this.state.i, true);
                        }
                    }
                    result = (IResultCursor)resultSet;
                }
                else
                {
                    // Goes through K(sql, parameters), which runs ExecuteNonQuery at log level 4.
                    int affected = this.K(sql, parameters);
                    result = new nBB(affected);
                }
            }
            return result;
        }

        public void TestConnection()
        {
        }

        /// <summary>
        /// Connect and Disconnect bypass the reference count in state.v. B and O call them, and
        /// other callers should pair them with care.
        /// </summary>
        public void Connect()
        {
            this.database.r();
        }

        public void Disconnect()
        {
            this.database.un();
        }

        public nvp GetNext()
        {
            nvp result = null;
            return result;
        }

        public void SetParent(IObjectTreeNode parent)
        {
            this.state.l = parent;
        }

        public IObjectTreeNode GetParent()
        {
            object parent = this.state.l;
            return parent as IObjectTreeNode;
        }

        public void S(StatementTable table, ERE schema, ColumnDescription[] columns, bool alter, bool commit)
        {
            this.o(table, schema, columns, alter, commit, false);
        }

        /// <summary>
        /// Preconditions: no change set is active. d and t are set before B and h, so h works on
        /// the new schema. B takes a reference that only P's O releases, and caching turns true
        /// only after the schema work succeeds.
        /// </summary>
        public void o(StatementTable table, ERE schema, ColumnDescription[] columns, bool alter, bool commit, bool skipSchemaCheck)
        {
            if (this.caching)
            {
                throw ProviderMessages.T("CacheException", "Cannot cache until the previous caching operation has completed.", new object[0]);
            }
            this.state.d = schema;
            this.state.t = table;
            this.B();
            // With skipSchemaCheck the existing cache table is used as it is, with no creation,
            // diff or alteration.
            if (!skipSchemaCheck)
            {
                this.h(table, this.state.d, columns, alter);
            }
            // Unless KeepAutoCommit is set, auto-commit is switched off so the change set's rows form one
            // transaction that P commits or rolls back.
            if (!this.KeepAutoCommit)
            {
                this.database.X(false);
            }
            this.caching = true;
            this.state.w = new nuj(this);
            // The commit flag is stored in the autoCommit field, and P reads it there to choose
            // between commit and rollback.
            this.autoCommit = commit;
        }

        public ERE T()
        {
            object schema = this.state.d;
            return schema as ERE;
        }

        /// <summary>
        /// Stores the settings and pushes them into the database. R is applied only when X is set
        /// and dml only when dmp is set, so with a flag off the database keeps its earlier value.
        /// dmi is always passed to Ws.
        /// </summary>
        internal void v(niL settings)
        {
            this.state.Q = settings;
            if (this.state.Q.X)
            {
                bool value = this.state.Q.R;
                this.database.uk().nA().f(value);
            }
            if (this.state.Q.dmp)
            {
                bool value = this.state.Q.dml;
                this.database.uk().nA().v(value);
            }
            this.database.uk().Ws(this.state.Q.dmi);
        }

        internal niL N()
        {
            // Returns the same settings instance that v stored, so changes made to it are seen on
            // the next v call.
            return this.state.Q;
        }

        public StatementTable H()
        {
            object table = this.state.t;
            return table as StatementTable;
        }

        /// <summary>
        /// Ends the change set. It commits or rolls back only when a set is active and
        /// KeepAutoCommit is off, and commits when commit or the stored autoCommit is true. For
        /// example, o(..., commit: true) followed by P(false) still commits. The finally block
        /// always runs the builder's K, clears caching and the schema, and releases B's reference,
        /// so a failed commit still frees the instance for the next o.
        /// </summary>
        public void P(bool commit)
        {
            try
            {
                // The table is cleared first, so EnsureChangeSet rejects further row writes from
                // this point on, even if the commit then fails.
                this.state.t = null;
                if (this.caching && !this.KeepAutoCommit)
                {
                    if (commit || this.autoCommit)
                    {
                        this.database.m();
                    }
                    else
                    {
                        this.database.w();
                    }
                }
            }
            finally
            {
                if (this.state.w != null)
                {
                    try
                    {
                        // Exceptions from the builder's K are swallowed, so they can't stop the
                        // flag reset and the connection release below.
                        this.state.w.K();
                    }
                    catch (Exception)
                    {
                    }
                }
                this.caching = false;
                this.state.d = null;
                this.O();
            }
        }

        /// <summary>
        /// Takes a connection reference. When database.P() is true, which is also when the execute
        /// helpers report "You must first connect", it connects, builds the label U for logs and
        /// resets the count to 0. For example, the first B connects and leaves v at 1; a nested B
        /// only raises v to 2.
        /// </summary>
        public virtual void B()
        {
            if (this.database.P())
            {
                this.Connect();
                this.state.U = FL.t<string, string, string, string>(this.database.uk().a(), "[", StringTools.uZ(this.database.u()), "]", 261, 'ő') as string;
                this.i(StringTools.RO("Opening connection: {0}.", new string[]
                {
                    this.state.U
                }), 4);
                this.state.v = 0;
            }
            this.state.v++;
        }

        /// <summary>
        /// Releases a reference. It does nothing when there is no open connection or keepConnection
        /// is set. With v at 2 one O leaves the connection open at 1, and the next O reaches 0,
        /// disconnects and logs the release.
        /// </summary>
        public virtual void O()
        {
            if (!this.database.P())
            {
                if (this.keepConnection)
                {
                    return;
                }
                int remaining = --this.state.v;
                if (remaining <= 0)
                {
                    this.Disconnect();
                    this.i(StringTools.RO("Releasing connection: {0}.", new string[]
                    {
                        this.state.U
                    }), 4);
                }
            }
        }

        /// <summary>
        /// Closes the connection regardless of the reference count and resets the count to 0, so
        /// the next B reconnects. It logs at level 2.
        /// </summary>
        public virtual void E()
        {
            if (this.database != null && !this.database.P())
            {
                this.i(StringTools.RO("Closing connection: {0}.", new string[]
                {
                    this.state.U
                }), 2);
                this.state.v = 0;
                this.Disconnect();
            }
        }

        internal nug S()
        {
            return this.database;
        }

        /// <summary>
        /// Reads with log level 2. The parameter list goes through ToParameters, so a null list
        /// binds nothing.
        /// </summary>
        public virtual IDataReader f(string sql, CommandBehavior behavior, StatementParameterList parameters)
        {
            return this.w(sql, behavior, parameters, 2);
        }

        public virtual IDataReader w(string sql, CommandBehavior behavior, StatementParameterList parameters, int logLevel)
        {
            return this.ReadCore(sql, behavior, this.ToParameters(parameters), logLevel);
        }

        /// <summary>
        /// PrepareReader logs, binds and executes the command; uP then returns the database's
        /// reader.
        /// </summary>
        private IDataReader ReadCore(string sql, CommandBehavior behavior, ng<nud> parameters, int logLevel)
        {
            this.PrepareReader(sql, behavior, parameters, logLevel);
            return (IDataReader)this.database.uP();
        }

        /// <summary>
        /// Same sequence as PrepareReader, except that the text is set with database.w(sql) instead
        /// of f(sql, false); logging is at level 2.
        /// </summary>
        public virtual IDataReader K(string sql, CommandBehavior behavior, StatementParameterList source)
        {
            ng<nud> parameters = this.ToParameters(source);
            this.i(this.FormatQueryLog(sql, parameters), 2);
            if (this.database.P())
            {
                throw new Exception("You must first connect.");
            }
            this.database.w(sql);
            this.database.K(behavior);
            nS<nud> enumerator = (nS<nud>)parameters.x();
            try
            {
                while (enumerator.MoveNext())
                {
                    this.database.H((nud)enumerator.i);
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            this.database.uE();
            return (IDataReader)this.database.uP();
        }

        public virtual int K(string sql, StatementParameterList parameters)
        {
            return this.ExecuteNonQuery(sql, this.ToParameters(parameters));
        }

        /// <summary>
        /// A null source gives an empty list, so the binding loops that iterate without a null
        /// check still work. Each StatementParameter becomes an nud built from its B() cast to
        /// DbType and its N(), with S() applied through f.
        /// </summary>
        private ng<nud> ToParameters(StatementParameterList source)
        {
            ng<nud> parameters = new ng<nud>();
            if (source == null)
            {
                return parameters;
            }
            CloneableListEnumerator<StatementParameter> enumerator = (CloneableListEnumerator<StatementParameter>)source.g();
            try
            {
                while (enumerator.MoveNext())
                {
                    StatementParameter item = (StatementParameter)enumerator.i;
                    nud parameter = new nud((DbType)item.B(), item.N());
                    parameter.f(item.S());
                    parameters.Add(parameter);
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            return parameters;
        }

        /// <summary>
        /// Resolves the type name to a Type through nLj, then maps that Type to a DbType.
        /// </summary>
        protected internal DbType Q(string typeName)
        {
            Type type = (Type)nLj.O(typeName);
            return nLj.v(type);
        }

        private int ExecuteNonQuery(string sql, ng<nud> parameters)
        {
            return this.ExecuteNonQuery(sql, parameters, 4);
        }

        /// <summary>
        /// The statement is logged before the connection check, so rejected statements still appear
        /// in the log. Parameters may be null, as the ALTER and DROP helpers pass. ud executes, and
        /// ux returns the affected count.
        /// </summary>
        private int ExecuteNonQuery(string sql, ng<nud> parameters, int logLevel)
        {
            this.i(this.FormatQueryLog(sql, parameters), logLevel);
            if (this.database.P())
            {
                throw ProviderMessages.T("ExecuteException", "You must first connect.", new object[0]);
            }
            this.database.f(sql, false);
            if (parameters != null)
            {
                nS<nud> enumerator = (nS<nud>)parameters.x();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        this.database.H((nud)enumerator.i);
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
            this.database.ud();
            return this.database.ux();
        }

        /// <summary>
        /// Runs a DbCommand prepared by the row builder instead of SQL text; sql is used only for
        /// the log line, at level 4.
        /// </summary>
        private int ExecuteCommand(DbCommand command, string sql, ng<nud> parameters)
        {
            this.i(this.FormatQueryLog(sql, parameters), 4);
            if (this.database.P())
            {
                throw ProviderMessages.T("ExecuteException", "You must first connect.", new object[0]);
            }
            this.database.y(command);
            if (parameters != null)
            {
                nS<nud> enumerator = (nS<nud>)parameters.x();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        this.database.H((nud)enumerator.i);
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
            this.database.ud();
            return this.database.ux();
        }

        /// <summary>
        /// Executes the command as a reader and leaves the results on the database; callers read
        /// them with ur and then call ut. Unlike ExecuteCommand, parameters must be non-null
        /// because x() is called on them directly.
        /// </summary>
        private void ExecuteCommandReader(DbCommand command, string sql, CommandBehavior behavior, ng<nud> parameters, int logLevel)
        {
            this.i(this.FormatQueryLog(sql, parameters), logLevel);
            if (this.database.P())
            {
                throw ProviderMessages.T("ExecuteException", "You must first connect.", new object[0]);
            }
            this.database.y(command);
            this.database.K(behavior);
            nS<nud> enumerator = (nS<nud>)parameters.x();
            try
            {
                while (enumerator.MoveNext())
                {
                    this.database.H((nud)enumerator.i);
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            this.database.uE();
        }

        private void ExecuteCommandReader(DbCommand command, string sql, CommandBehavior behavior, ng<nud> parameters)
        {
            this.ExecuteCommandReader(command, sql, behavior, parameters, 2);
        }

        public int K()
        {
            // Returns ux(), the count the database reports for the last execution.
            return this.database.ux();
        }

        private void PrepareReader(string sql, CommandBehavior behavior, ng<nud> parameters, int logLevel)
        {
            this.i(this.FormatQueryLog(sql, parameters), logLevel);
            if (this.database.P())
            {
                throw ProviderMessages.T("ExecuteException", "You must first connect.", new object[0]);
            }
            this.database.f(sql, false);
            this.database.K(behavior);
            nS<nud> enumerator = (nS<nud>)parameters.x();
            try
            {
                while (enumerator.MoveNext())
                {
                    this.database.H((nud)enumerator.i);
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            this.database.uE();
        }

        /// <summary>
        /// Builds the log line: the query text, followed by an Args part only when there are
        /// parameters.
        /// </summary>
        private string FormatQueryLog(string sql, ng<nud> parameters)
        {
            EF message = new EF();
            message.l(ProviderLogMessages.E("Executing cache query: [{0}]", new object[]
            {
                sql
            }));
            if (parameters != null && parameters.h() > 0)
            {
                bool first = true;
                EF args = new EF();
                // Positions are 1-based. An unnamed parameter gets a name built from "p" and its
                // position, and a null value prints as NULL. The first flag puts a comma between
                // entries only, so two parameters a and b produce a='…',b='…' with no trailing
                // comma.
                for (int i = 1; i <= parameters.h(); i++)
                {
                    if (!first)
                    {
                        args.l(",");
                    }
                    nud parameter = (nud)parameters.Get(i - 1);
                    object name = parameter.a() ?? ConcatProxy.K<object, object>("p", i, 'k', '\u0014');
                    object value = parameter.r() == null ? (object)"NULL" : nXk.Y<object>(parameter.r(), 791, '͚');
                    args.l(name as string).l("=").l("'").l(value as string).l("'");
                    first = false;
                }
                message.l(" ").l(ProviderLogMessages.E("Args: [{0}].", new object[]
                {
                    nXk.Y<object>(args, 8, 'E')
                }));
            }
            return message.ToString();
        }

        /// <summary>
        /// EFd schemas skip all checks. A missing table is created from columns, and an existing
        /// one is diffed and updated.
        /// </summary>
        public void h(StatementTable table, ERE schema, ColumnDescription[] columns, bool alter)
        {
            if (!(schema is EFd))
            {
                if (!this.N(table))
                {
                    this.CreateTable(table, columns);
                }
                else
                {
                    this.UpdateTableSchema(table, schema, columns, alter);
                }
            }
        }

        /// <summary>
        /// Reports whether the cache table exists, using its own B/O pair so it works with or
        /// without an open change set.
        /// </summary>
        public bool N(StatementTable table)
        {
            IDataReader reader = null;
            bool exists = false;
            try
            {
                this.B();
                // For niQ the name comes from ResultColumn.F of table.N(), and quotes are doubled
                // for the literal: O'Brien becomes O''Brien. The table exists when USER_TABLES
                // returns a row.
                if (this.S().uk() is niQ)
                {
                    string tableName = ResultColumn.F<string>(table.N(), 704, '˽') as string;
                    if (tableName != null)
                    {
                        tableName = tableName.Replace("'", "''");
                    }
                    reader = this.w(RvB.J<string, string, string>("SELECT table_name FROM USER_TABLES WHERE table_name = '", tableName, "'", 'ȓ', 549), CommandBehavior.Default, null, 4);
                    if (reader.Read())
                    {
                        exists = true;
                    }
                }
                else
                {
                    // WHERE 0=1 returns no rows, so existence is inferred only from the statement
                    // not throwing.
                    string sql = RvB.J<string, string, string>("SELECT * FROM ", this.database.Du(table), " WHERE 0=1", 'ə', 623);
                    reader = this.w(sql, CommandBehavior.Default, null, 4);
                    exists = true;
                }
            }
            catch (Exception)
            {
                // Any failure counts as "missing", including a failed connection, which makes h
                // try CreateTable.
                exists = false;
            }
            finally
            {
                // Both cleanup steps swallow their exceptions, so cleanup can't override the
                // result; the reference is released before the reader is closed.
                try
                {
                    this.O();
                }
                catch (Exception)
                {
                }
                if (reader != null)
                {
                    try
                    {
                        reader.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return exists;
        }

        /// <summary>
        /// Builds and runs CREATE TABLE. For columns id (a key) and name, the SQL is "CREATE TABLE
        /// t (id T1, name T2, PRIMARY KEY (id))", with each type from database.G and each column
        /// name passed through nuw.J. An empty columns array gives "CREATE TABLE t ()".
        /// </summary>
        private void CreateTable(StatementTable table, ColumnDescription[] columns)
        {
            this.B();
            EF sql = new EF();
            EF keys = new EF();
            sql.l("CREATE TABLE ").l(this.database.K(table, false)).l(" (");
            bool first = true;
            try
            {
                for (int i = 0; i < columns.Length; i++)
                {
                    if (!first)
                    {
                        sql.l(", ");
                    }
                    string name = columns[i].r() as string;
                    string type = this.database.G(columns[i].af(), columns[i].m(), columns[i].Q(), columns[i].O(), columns[i].X()) as string;
                    sql.l(nuw.J(this.database, name)).l(" ").l(type);
                    if (columns[i].af())
                    {
                        if (keys.x > 0)
                        {
                            keys.l(", ");
                        }
                        keys.l(nuw.J(this.database, name));
                    }
                    first = false;
                }
                // Key columns become a PRIMARY KEY clause only when at least one column is a key
                // and settings.dmh is set; otherwise the clause is dropped and the list is closed.
                if (keys.x > 0 && this.state.Q.dmh)
                {
                    sql.l(", PRIMARY KEY (").l(keys).l("))");
                }
                else
                {
                    sql.l(")");
                }
                this.ExecuteNonQuery(nXk.Y<object>(sql, 671, '˒'), new ng<nud>(), 2);
            }
            finally
            {
                this.O();
            }
        }

        /// <summary>
        /// Turns the diff from j into ALTER statements. Adding needs the database's uF(). Dropping
        /// needs alter and uG(), and resizing needs alter.
        /// </summary>
        private void UpdateTableSchema(StatementTable table, ERE schema, ColumnDescription[] columns, bool alter)
        {
            ng<ERj> added = new ng<ERj>();
            ng<string> removed = new ng<string>();
            ng<ERj> resized = new ng<ERj>();
            CloneableList<ERj> schemaColumns = (CloneableList<ERj>)schema.nt();
            this.j(table, schema, added, removed, resized);
            bool addColumns = added.h() > 0 && this.database.uF();
            bool dropColumns = alter && (removed.h() > 0 && this.database.uG());
            bool resizeColumns = alter && resized.h() > 0;
            nS<ERj> addedColumns = (nS<ERj>)added.x();
            try
            {
                // Pairs each added column with a removed cached column when the added column's
                // source name matches it after the Http2ConnectionState.T and StringEqualsProxy.Q
                // comparison. The old column is then dropped, first match only, unless the added
                // column is a key. Removed columns with no match stay in the table.
                while (addedColumns.MoveNext())
                {
                    ERj column = (ERj)addedColumns.i;
                    string sourceName = column.a().y().P() as string;
                    nS<string> removedNames = (nS<string>)removed.x();
                    try
                    {
                        while (removedNames.MoveNext())
                        {
                            string name = (string)removedNames.i;
                            if (dropColumns && addColumns && StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(sourceName, 631, 'ɐ'), Http2ConnectionState.T<string>(name, 329, 'Ů'), 3, 57) && !column.a().y().af())
                            {
                                this.DropColumn(table, name);
                                break;
                            }
                        }
                    }
                    finally
                    {
                        if (removedNames != null)
                        {
                            ((IDisposable)removedNames).Dispose();
                        }
                    }
                }
            }
            finally
            {
                if (addedColumns != null)
                {
                    ((IDisposable)addedColumns).Dispose();
                }
            }
            try
            {
                // The throw is inside the try, so the catch below rethrows it as "Unable to alter
                // the table schema", and callers see that message.
                if (!alter && addColumns)
                {
                    throw ProviderMessages.T("EnsureSchemaException", "Unable to cache data. The table schema has been modified.", new object[0]);
                }
                if (addColumns)
                {
                    addedColumns = (nS<ERj>)added.x();
                    try
                    {
                        while (addedColumns.MoveNext())
                        {
                            ERj column = (ERj)addedColumns.i;
                            // The position in schema.nt() picks the entry in columns, so columns
                            // must be in the same order as the schema's column list. Added columns
                            // not found in that list are skipped.
                            int index = schemaColumns.IndexOf(column);
                            if (index > -1)
                            {
                                string type = this.database.G(columns[index].af(), columns[index].m(), columns[index].Q(), columns[index].O(), columns[index].X()) as string;
                                this.AddColumn(table, column.P(), type);
                            }
                        }
                    }
                    finally
                    {
                        if (addedColumns != null)
                        {
                            ((IDisposable)addedColumns).Dispose();
                        }
                    }
                }
                // Key columns are never resized. The new type comes from database.J with the
                // column's type name ab() and size Q().
                if (resizeColumns)
                {
                    nS<ERj> resizedColumns = (nS<ERj>)resized.x();
                    try
                    {
                        while (resizedColumns.MoveNext())
                        {
                            ERj column = (ERj)resizedColumns.i;
                            if (!column.a().y().af())
                            {
                                this.ModifyColumn(table, column.P(), this.database.J(column.a().y().af(), column.a().y().ab(), column.a().y().Q()));
                            }
                        }
                    }
                    finally
                    {
                        if (resizedColumns != null)
                        {
                            ((IDisposable)resizedColumns).Dispose();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ProviderMessages.T("EnsureSchemaException", "Unable to alter the table schema. Error: {0}", new object[]
                {
                    StringTools.FK(ex)
                });
            }
        }

        /// <summary>
        /// Compares the cache table's columns (read through nuZ) with the schema and fills three
        /// lists: type-compatible columns too small (resized), schema columns missing from the
        /// cache (added), and cached columns missing from the schema (removed). It uses its own B/O
        /// pair.
        /// </summary>
        internal int j(StatementTable table, ERE schema, ng<ERj> added, ng<string> removed, ng<ERj> resized)
        {
            this.B();
            try
            {
                ng<string> cachedNames = new ng<string>();
                nuZ cachedColumns = new nuZ(this, table);
                // For niO the size check is skipped, so nothing is ever marked for resizing.
                bool ignoreSize = this.database.uk() is niO;
                for (int index = 0; index < cachedColumns.a(); index++)
                {
                    nuZ.YJ cachedColumn = (nuZ.YJ)cachedColumns.y(index);
                    cachedNames.Add(cachedColumn.O());
                    CloneableListEnumerator<ERj> columns = (CloneableListEnumerator<ERj>)schema.nt().g();
                    try
                    {
                        while (columns.MoveNext())
                        {
                            ERj column = (ERj)columns.i;
                            ColumnDescription info = (ColumnDescription)column.a().y();
                            if (StringTools.Fb(cachedColumn.O(), column.P()))
                            {
                                string typeName = info.ab() as string;
                                int dataType = info.m();
                                // Required size is the schema size times settings.g. For example,
                                // Q() = 50 and g = 2 give 100, and a cached size of 80 then marks
                                // the column for resizing.
                                int size = info.Q() * this.state.Q.g;
                                string dbType = this.database.J(info.af(), typeName, cachedColumn.J());
                                // Types match when the numeric codes are equal, or when
                                // cachedColumn.K() equals either the database type from J or the
                                // schema type name, after the Http2ConnectionState.T and Fwa.K
                                // comparison.
                                bool matches = dataType == cachedColumn.g() || (Fwa.K<string, string>(Http2ConnectionState.T<string>(dbType, 603, 'ɼ'), Http2ConnectionState.T<string>(cachedColumn.K(), 126, 'Y'), 'ƈ', 459) || Fwa.K<string, string>(Http2ConnectionState.T<string>(typeName, 590, 'ɩ'), Http2ConnectionState.T<string>(cachedColumn.K(), 453, 'Ǣ'), '\u0383', 960));
                                // A type mismatch is only logged; the column goes into no list, so
                                // it is not altered.
                                if (!matches)
                                {
                                    this.i(ProviderLogMessages.E("Column {0} datatype '{1}' does not match the datatype found in the cache.", new object[]
                                    {
                                        column.P(),
                                        typeName
                                    }), 1);
                                }
                                else if (dataType == 16 && cachedColumn.J() < size && !ignoreSize)
                                {
                                    resized.Add(column);
                                    this.i(ProviderLogMessages.E("Column {0} size ({1}) does not match the column size found in the cache ({2}).", new object[]
                                    {
                                        column.P(),
                                        size,
                                        cachedColumn.J()
                                    }), 1);
                                }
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
                }
                // Any schema column whose name matches no cached name under Su.vX is reported as
                // added.
                CloneableList<ERj> schemaColumns = (CloneableList<ERj>)schema.nt();
                CloneableListEnumerator<ERj> enumerator = (CloneableListEnumerator<ERj>)schemaColumns.g();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        ERj column = (ERj)enumerator.i;
                        string name = column.P();
                        bool found = false;
                        for (int index = 0; index < cachedNames.h(); index++)
                        {
                            if (Su.vX(cachedNames.Get(index), name))
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            this.i(RvB.J<string, string, string>("The column [", name, "] has been added to the schema.", 'Ώ', 953), 1);
                            added.Add(column);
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
                // Any cached name matching no schema column under Su.vX is reported as removed.
                nS<string> names = (nS<string>)cachedNames.x();
                try
                {
                    while (names.MoveNext())
                    {
                        string name = (string)names.i;
                        bool found = false;
                        CloneableListEnumerator<ERj> columns = (CloneableListEnumerator<ERj>)schemaColumns.g();
                        try
                        {
                            while (columns.MoveNext())
                            {
                                ERj column = (ERj)columns.i;
                                if (Su.vX(name, column.P()))
                                {
                                    found = true;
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
                        if (!found)
                        {
                            this.i(RvB.J<string, string, string>("The column [", name, "] is no longer a part of the schema.", 'Ħ', 272), 1);
                            removed.Add(name);
                        }
                    }
                }
                finally
                {
                    if (names != null)
                    {
                        ((IDisposable)names).Dispose();
                    }
                }
            }
            finally
            {
                this.O();
            }
            // Added wins over removed: 1 added and 2 removed columns return 1, only removed
            // columns return -1, and no changes return 0.
            int result;
            if (added.h() > 0)
            {
                result = 1;
            }
            else if (removed.h() > 0)
            {
                result = -1;
            }
            else
            {
                result = 0;
            }
            return result;
        }

        private void DropColumn(StatementTable table, string column)
        {
            this.AlterColumn(table, column, null, true);
        }

        private void AddColumn(StatementTable table, string column, string type)
        {
            this.AlterColumn(table, column, type, false);
        }

        /// <summary>
        /// Builds "ALTER TABLE &lt;table&gt; ADD &lt;column&gt; &lt;type&gt;", or " DROP COLUMN "
        /// with a null type for a drop. The table and column are quoted by database.Du and DF.
        /// </summary>
        private void AlterColumn(StatementTable table, string column, string type, bool drop)
        {
            string action = drop ? " DROP COLUMN " : " ADD ";
            string[] parts = new string[6];
            parts[0] = "ALTER TABLE ";
            parts[1] = this.database.Du(table);
            parts[2] = action;
            parts[3] = this.database.DF(column);
            parts[4] = " ";
            parts[5] = type;
            string sql = EkR.f(parts, '̀', 806) as string;
            object lockObject;
            // syncRoot is taken before the connection reference and released only after O in the
            // outer finally, so the whole alteration runs under the lock.
            Yd.w<object>(lockObject = syncRoot, 980, 995);
            try
            {
                this.B();
                try
                {
                    this.ExecuteNonQuery(sql, null);
                }
                finally
                {
                    this.O();
                }
            }
            finally
            {
                Monitor.Exit(lockObject);
            }
        }

        /// <summary>
        /// Picks the dialect by the database's uk() type. niu gives "ALTER TABLE t ALTER COLUMN c
        /// TYPE x"; niw or niC gives "ALTER TABLE t ALTER COLUMN c x". niQ gives "ALTER TABLE t
        /// MODIFY c x", and any other type gives "ALTER TABLE t MODIFY COLUMN c x".
        /// </summary>
        private void ModifyColumn(StatementTable table, string column, string type)
        {
            EF sql = new EF("ALTER TABLE ");
            sql.l(this.database.Du(table));
            if (this.database.uk() is niw || this.database.uk() is niu || this.database.uk() is niC)
            {
                sql.l(" ALTER");
            }
            else
            {
                sql.l(" MODIFY");
            }
            sql.l((this.database.uk() is niQ) ? " " : " COLUMN ");
            sql.l(this.database.DF(column));
            if (this.database.uk() is niu)
            {
                sql.l(" TYPE");
            }
            sql.l(" ");
            sql.l(type);
            object lockObject;
            Yd.w<object>(lockObject = syncRoot, 183, 128);
            try
            {
                this.B();
                try
                {
                    this.ExecuteNonQuery(nXk.Y<object>(sql, 631, 'Ⱥ'), null, 2);
                }
                finally
                {
                    this.O();
                }
            }
            finally
            {
                Monitor.Exit(lockObject);
            }
        }

        /// <summary>
        /// Deletes every row of the active change set's table at log level 4. It takes no
        /// connection reference of its own and relies on the one o took.
        /// </summary>
        public void r()
        {
            this.EnsureChangeSet();
            string sql = StringTools.RO("DELETE FROM {0}", new string[]
            {
                this.database.Du(this.state.t)
            });
            this.ExecuteNonQuery(sql, new ng<nud>());
        }

        /// <summary>
        /// Drops the table when it exists, under syncRoot. N's own B/O nest inside this method's
        /// reference, so the connection stays open between the check and the DROP.
        /// </summary>
        public void i(StatementTable table)
        {
            object lockObject;
            Yd.w<object>(lockObject = syncRoot, 161, 150);
            try
            {
                this.B();
                try
                {
                    if (this.N(table))
                    {
                        this.ExecuteNonQuery(TwoPartConcatProxy.B<string, string>("DROP TABLE ", this.database.Du(table), 'Ƽ', 428), null);
                    }
                }
                finally
                {
                    this.O();
                }
            }
            finally
            {
                Monitor.Exit(lockObject);
            }
        }

        /// <summary>
        /// state.t is non-null only from o until P begins, so row writes outside a change set throw
        /// here.
        /// </summary>
        private void EnsureChangeSet()
        {
            if (this.state.t == null)
            {
                throw ProviderMessages.T("EnsureChangeSetException", "Can only modify cache while in a changeset that is active", new object[0]);
            }
        }

        /// <summary>
        /// Commits every dmm changes and starts a new transaction. The counter is checked before it
        /// is incremented, so with dmm = 3 the commit happens just before the fourth change. It
        /// does nothing when KeepAutoCommit is set or dmm is zero or less.
        /// </summary>
        private void CountBatchedChange()
        {
            if (this.KeepAutoCommit || this.state.Q.dmm <= 0)
            {
                return;
            }
            if (this.state.N >= this.state.Q.dmm)
            {
                // After the commit, auto-commit is turned off again so the following changes start
                // a new transaction. state.N is reset only here, so the count carries over between
                // change sets.
                this.database.m();
                this.i("Submitting Transaction: ", 2);
                this.database.X(false);
                this.state.N = 0;
            }
            // Counts the current change, so right after a batch commit N is 1.
            this.state.N++;
        }

        /// <summary>
        /// Writes a row through the builder's a command; m uses this path when RowExists is false.
        /// The batch check may commit earlier rows before this one. O() is read after a(row) so the
        /// parameters belong to the command just built.
        /// </summary>
        public void f(IResultCursor row)
        {
            this.EnsureChangeSet();
            this.CountBatchedChange();
            DbCommand command = (DbCommand)this.state.w.a(row);
            ng<nud> parameters = (ng<nud>)this.state.w.O();
            this.ExecuteCommand(command, this.state.w.f(), parameters);
        }

        /// <summary>
        /// Same sequence as f(row), but it uses the builder's i command and S() text.
        /// </summary>
        public void K(IResultCursor row)
        {
            this.EnsureChangeSet();
            this.CountBatchedChange();
            DbCommand command = this.state.w.i(row) as DbCommand;
            ng<nud> parameters = (ng<nud>)this.state.w.O();
            this.ExecuteCommand(command, this.state.w.S(), parameters);
        }

        /// <summary>
        /// Returns false when the builder gives no command or settings.dmh is off, and m then goes
        /// straight to f. Otherwise the lookup runs at log level 5, the answer is database.ur(),
        /// and ut() follows. It does not count toward batching.
        /// </summary>
        private bool RowExists(IResultCursor row)
        {
            DbCommand command = (DbCommand)this.state.w.f(row);
            bool result;
            if (command != null && this.state.Q.dmh)
            {
                ng<nud> parameters = (ng<nud>)this.state.w.O();
                this.ExecuteCommandReader(command, this.state.w.v(), CommandBehavior.Default, parameters, 5);
                result = this.database.ur();
                this.database.ut();
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// When the builder's m() is true the update runs as a reader and returns 1 if ur() is
        /// true, else 0. Otherwise it returns the affected count; m ignores the result.
        /// </summary>
        private int UpdateRow(IResultCursor row)
        {
            this.EnsureChangeSet();
            this.CountBatchedChange();
            DbCommand command = (DbCommand)this.state.w.L(row);
            ng<nud> parameters = this.state.w.O() as ng<nud>;
            int result;
            if (this.state.w.m())
            {
                this.ExecuteCommandReader(command, this.state.w.C(), CommandBehavior.Default, parameters);
                bool found = this.database.ur();
                this.database.ut();
                result = found ? 1 : 0;
            }
            else
            {
                result = this.ExecuteCommand(command, this.state.w.C(), parameters);
            }
            return result;
        }

        public virtual string r(EFX query)
        {
            // Renders the query to SQL through the database's DD, the same call ExecuteQuery uses
            // after normalization.
            return this.database.DD(query) as string;
        }

        /// <summary>
        /// Runs the statement database.L builds from the source and target tables, inside its own
        /// B/O pair at log level 4.
        /// </summary>
        public void a(StatementTable source, StatementTable target)
        {
            this.B();
            try
            {
                string sql = this.database.L(source, target) as string;
                this.ExecuteNonQuery(sql, null);
            }
            finally
            {
                this.O();
            }
        }

        /// <summary>
        /// Writes a row by existence check: an update when RowExists finds it, otherwise f. Exactly
        /// one of UpdateRow and f runs, so each row adds one change toward settings.dmm.
        /// </summary>
        public void m(IResultCursor row)
        {
            this.EnsureChangeSet();
            if (this.RowExists(row))
            {
                this.UpdateRow(row);
            }
            else
            {
                this.f(row);
            }
        }

        /// <summary>
        /// Levels seen in this class: 1 for schema mismatches and normalization failures, 2 and 4
        /// for statements and connection events, and 5 for row lookups.
        /// </summary>
        public void i(string message, int level)
        {
            if (this.R != null)
            {
                this.R.et(message, level);
            }
        }
    }
}
