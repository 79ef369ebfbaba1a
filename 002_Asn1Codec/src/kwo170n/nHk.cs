/*
 * Runs the cache layer for one nvL connection. It derives the cache provider, connection string,
 * file path and database type from connection properties, copies data-reader and query results
 * into cache tables, and keeps schema metadata in shared caches. The schema Save and Load methods
 * pick a shared nHE from the static ddr by cacheKey, which S builds. When the schema cache
 * duration settings.e is 0, they also use the connection-local dds. Statements reach s, which
 * either begins, commits or rolls back a named cache transaction held in the static
 * transactionCaches, or streams a query's rows into a cache through ReplicateQuery. The static
 * maps ddq and ddr are read and filled under syncRoot, which is the object nvL.R.
 */
using System;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Collections.Generic;

namespace kwo170n
{
    /// <summary>
    /// Each instance serves one connection. The instance fields hold the caches it opened, while
    /// the static members are shared by every instance in the process.
    /// </summary>
    internal class nHk
	{
	    #region Constructors

	    /// <summary>
	    /// Leaves every cache field null and sets the query cache size to -1 and the file name to
	    /// cache.db. Only dds is built here, bound to the given connection; the other caches appear
	    /// later through P, C, X, y, L or B.
	    /// </summary>
	    public nHk(nvL connection)
	    {
	        settings = new nCn.a();
	        dds = null;
	        R = null;
	        ddt = null;
	        ddu = null;
	        ddv = null;
            ddw = null;
            ddx = null;

	        // Z and ww append this name to a chosen directory, while C builds its own path with
	        // the literal cache.db instead.
	        databaseFileName = "cache.db";
	        // -1 marks an unset query cache. D reports it as is, and B's change check compares
	        // against it, so the first B call with any other size writes the QueryCache property.
	        queryCacheSize = -1;
	        cacheKey = "";

	        // This it the default cache setting (1 hour = 3600 seconds)
	        settings.e = 3600;

	        // This is the default cache override setting
	        settings.j = false;

	        this.connection = connection;
            dds = new nHE(this.connection);
        }

        #endregion

		#region Global Static Declarations

		/// <summary>
		/// J uses this as the refresh duration, and it is the expiry passed to dds whenever
		/// settings.e is 0. It differs from the 3600-second default that the constructor puts into
		/// settings.e.
		/// </summary>
		private const int DefaultCacheDuration = 7200;
		/// <summary>
		/// wF returns this when no cacheprovider property is given. ww builds a file-based
		/// connection string only for this provider, and X uses it for the temp database whatever
		/// cacheprovider says.
		/// </summary>
		private const string DefaultCacheProvider = "Community.CsharpSqlite.SQLiteClient.SqliteConnection";

		// Open cache transactions keyed by transaction id
		private static nn<string, nuT> transactionCaches = new nn<string, nuT>();

		// Shared lock objects and schema caches
		private static object syncRoot = nvL.R;
		/// <summary>
		/// Maps a transformed database name to the lock object that E hands out. Entries are added
		/// under syncRoot and are not removed.
		/// </summary>
		public static nn<string, object> ddq = new nn<string, object>();
		/// <summary>
		/// Maps a transformed cache key to the shared nHE that GetSchemaCache returns. Every
		/// connection whose S produced the same key shares one schema cache, and
		/// RefreshSchemaCaches walks all of them.
		/// </summary>
		public static nn<string, nHE> ddr = new nn<string, nHE>();

		#endregion

		#region Fields

    	// Schema cache local to this connection
    public nHE dds;
    /// <summary>
    /// y creates this on first use with a null argument, and T releases it.
    /// </summary>
    public nwF R;
    /// <summary>
    /// P builds this main cache through K. ReplicateQuery reaches this field on the object returned
    /// by connection.mE() to hang the dnp writer on it, so a non-null ddt there is needed when the
    /// log writer is used.
    /// </summary>
    public nuT ddt;
    public nuT ddu;
    /// <summary>
    /// L or B set this from nHR for the current cacheKey when the query cache size is positive. B
    /// resets it to null for sizes of 0 or less.
    /// </summary>
    public nHR ddv;
    /// <summary>
    /// C opens this on cache.db in the nLj.a() directory, and closes and replaces it when that file
    /// is too old.
    /// </summary>
    public nuT ddw;
    /// <summary>
    /// T closes this first, ahead of ddt, R and ddu.
    /// </summary>
    public nuT ddx;

        // This is the name of the database file on disk.
    public string databaseFileName;
	    private nvL connection;
        private int queryCacheSize;

        /// <summary>
        /// S fills this from the connection's properties. Every schema Save and Load wrapper passes
        /// it on to choose the shared cache, and L and B pass it to nHR.
        /// </summary>
        private string cacheKey;

        /// <summary>
        /// settings.e is the schema cache duration in seconds and settings.j is the override flag
        /// from BM. settings.K holds the values gathered per record by the last ReplicateQuery,
        /// read through w().
        /// </summary>
        private nCn.a settings;

	    #endregion

		#region Properties

	    // Values collected for individual records during the last replication
        public ng<string> w() { return settings.K ?? new ng<string>(); }

		#endregion

		#region Operations

	    /// <summary>
	    /// Reads all rows of a data reader into records keyed by column name.
	    /// </summary>
	    /// <param name="reader"></param>
	    /// <param name="connection"></param>
	    /// <returns>List</returns>
	    public static ng<IScriptItem> i(IDataReader reader, nvL connection)
	    {
	        // Reads every row of the reader into nnQ records keyed by column name, converting each
	        // value to text and storing null or DBNull as an empty string. The finally block
	        // closes the reader whether reading succeeds or throws, and a failing Close is
	        // ignored. An exception from reading still propagates to the caller.
	        ng<IScriptItem> records;
	        try
	        {
	            records = new ng<IScriptItem>();
	            DataTable schemaTable = reader.GetSchemaTable();

	            // propertyNames supplies the key each value is stored under in the row, while
	            // values are fetched by ordinal, so both arrays follow the reader's column order.
	            string[] columnNames = new string[reader.FieldCount];
	            string[] propertyNames = new string[reader.FieldCount];

	            // Load the column names
	            for (int index = 0; index < columnNames.Length; index++)
	            {
	                columnNames[index] = reader.GetName(index);
	                propertyNames[index] = columnNames[index];
	            }

	            // Consider prefix cache modifications
	            if (ProcessOptions.A.i(OptionKey.QN))
	            {
	                // Map view column names to their internal column names
	                nn<string, nn<string, string>> tableColumns = new nn<string, nn<string, string>>();
	                // With the QN option on, each column's BaseTableName is read from the schema
	                // table. The view-to-internal column map of that table is fetched once and
	                // kept in tableColumns, so several columns of one table cost a single
	                // connection.m metadata call. Columns without a base table name, or with an
	                // empty name, are skipped.
	                for (int index = 0; index < columnNames.Length; index++)
	                {
	                    string tableName =
	                        FQ.T<DataRow, string>(ndT.t<DataRowCollection>(RTj.p<DataTable>(schemaTable, 'ϋ', 1011), index, 695, 'ʄ'), "BaseTableName", 440, 498) as string;
	                    if (StringTools.jd(tableName) == false &&
	                        StringTools.jd(columnNames[index]) == false)
	                    {
	                        tableName = Http2ConnectionState.T<string>(tableName, 810, '̍');
	                        if (OrdinalKeyList.b<object, Hashtable>(tableColumns, tableName, 531, 'ȗ') == false)
	                        {
	                            // Only metadata columns that have both a name and an
	                            // internalcolumnname value enter the alias map. For the rest, the
	                            // lookup below fails and the names stay as read.
	                            npw metadata = (npw) connection.m((string) null, (string) null, tableName);
	                            nn<string, string> aliases = new nn<string, string>();

	                            for (int column = 0; column < metadata.y(); column++)
	                            {
	                                string viewColumnName = metadata.jL(column) as string;
	                                string internalColumnName = metadata.eq(column, "internalcolumnname") as string;
	                                if (StringTools.jd(viewColumnName) == false &&
	                                    StringTools.jd(internalColumnName) == false)
	                                {
	                                    aliases.t(viewColumnName, internalColumnName);
	                                }
	                            }
	                            tableColumns.t(tableName, aliases);
	                        }

	                        // For a column found in the alias map, columnNames[index] takes the
	                        // internal name, while propertyNames[index] keeps the name the reader
	                        // reported.
	                        if (OrdinalKeyList.b<object, Hashtable>(tableColumns, tableName, 1022, 'Ϻ') &&
	                            OrdinalKeyList.b<object, Hashtable>(tableColumns.e(tableName), columnNames[index], 253, 'ù'))
	                        {
	                            propertyNames[index] = columnNames[index];
	                            columnNames[index] = tableColumns.e(tableName).e(columnNames[index]);
	                        }
	                    }
	                }
	            }

	            // Read each row
	            while (reader.Read())
	            {
	                // Each row gets a fresh nnQ, with L(true) called before any value is added.
	                nnQ row = new nnQ(new IFeedElement());
	                row.L(true);

	                for (int index = 0; index < columnNames.Length; index++)
	                {
					    // Get the value for the column.
					    object value = reader.GetValue(index);

	                    // Because null and DBNull become "" before StringTools.Kw, a missing value
	                    // shows up as empty text in the record and looks the same as an empty
	                    // string column.
	                    if (value == null || value == DBNull.Value)
	                    {
	                        value = "";
	                    }

	                    object propertyName = StringTools.jM(propertyNames[index]);
	                    object text = StringTools.Kw(value);
	                    // When the RY option is on, DateTime values are re-rendered through EHa
	                    // with a year-month-day hour:minute:second pattern; the second argument
	                    // true makes that option on by default here. Otherwise the Kw text is
	                    // kept.
	                    if (value is DateTime)
	                    {
	                        DateTime date = (DateTime) value;
	                        if (ProcessOptions.A.f(OptionKey.RY, true))
	                        {
	                            EHa formatter = new EHa(date);
	                            text = formatter.w("yyyy-MM-dd HH:mm:ss", true);
	                        }
	                    }

	                    row.xz(propertyName as string, text as string);
	                }

	                records.Add(row);
                }
	        }
	        finally
	        {
	            // Swallowing a Close failure keeps it from replacing an exception already leaving
	            // the try block, or from discarding rows already read.
	            try
	            {
	                reader.Close();
	            }
	            catch (Exception)
	            {
	            }
	        }

	        return records;
	    }

        /// <summary>
        /// Prepares the main cache ddt. A provider other than the default with no cacheconnection
        /// is rejected with ConnectionException. For the default provider, ww fills in a file-based
        /// connection string when none is set. K creates ddt only when a connection string results.
        /// </summary>
        public void P()
        {
            string provider = wF();
            string cacheConnection = ww();
            if (Ek.p(provider, DefaultCacheProvider) == false &&
                StringTools.jd(cacheConnection))
            {
                throw ProviderMessages.T("ConnectionException", "The Cache Connection property was not set.", new object[0]);
            }

            if (StringTools.jd(cacheConnection) == false)
            {
                ddt = K();
            }
        }


		/// <summary>
		/// Closes this connection's caches in the order ddx, ddt, R, ddu, skipping any that are
		/// null. Only the temp database close is guarded: its failure is logged at level 3 and
		/// rethrown as a plain Exception, and its success is logged at level 3 too. The fields keep
		/// their objects afterwards, so a second call reaches the same objects again.
		/// </summary>
		public void T()
		{
            // Close the open caches.
            if (ddx != null)
            {
                ddx.E();
            }

            if (ddt != null)
            {
                ddt.O();
            }

    	    if (R != null)
    	    {
                R.v();
    	    }

            if (ddu != null)
            {
                try
                {
                    ddu.E();
                }
                catch (Exception exception)
                {
                    string message =
                        TwoPartConcatProxy.B<string, string>("Temp database failed to close. Error: ", StringTools.FK(exception), 'Ɓ', 401) as string;
                    connection.et(message, 3);
                    throw new Exception(ProviderMessages.f("Temp database creation failed. Error: {0}", new object[] { StringTools.FK(exception) }));
                }

                connection.et("Temp database closed successfully.", 3);
            }
		}

        /// <summary>
        /// Opens ddw on cache.db in the nLj.a() directory, creating that directory first when it is
        /// missing. A file whose last write is more than 30 days old is deleted, and ddw is closed
        /// beforehand so it does not hold the file. For example, a file written 31 days ago gives
        /// TotalDays about 31, above 30, and is removed, while one written 29 days ago is kept.
        /// Directory and delete failures become CacheException carrying the original exception.
        /// </summary>
        public void C()
        {
            object cacheDirectory = nLj.a();
            DirectoryInfo directory = new DirectoryInfo(cacheDirectory as string);
            if (directory.Exists == false)
            {
                try
                {
                    Directory.CreateDirectory(directory.ToString());
                }
                catch (Exception exception)
                {
                    throw ProviderMessages.T("CacheException",
                        "The metadata used for additional design-time integration could not be loaded.",
                        new object[] { EYR.T<Exception>(exception, 861, '̽') });
                }
            }

            string cacheFile = nYQ.W<string, string>(cacheDirectory as string, "cache.db", 993, 906) as string;
            FileInfo file = new FileInfo(cacheFile);
            if (file.Exists &&
                (DateTime.Now - (file.LastWriteTime)).TotalDays > 30)
            {
                if (ddw != null)
                {
                    ddw.E();
                    ddw = null;
                }

                try
                {
                    File.Delete(file.FullName);
                }
                catch (Exception exception)
                {
                    throw ProviderMessages.T("CacheException",
                        "The metadata used for additional design-time integration could not be loaded.",
                        new object[] { EYR.T<Exception>(exception, 340, 'Ĵ') });
                }
            }

            if (ddw == null)
            {
                // Reached when ddw was never opened or was just closed for the expired file. The
                // new cache uses the provider name from nij.dmt.a() and the file path as its data
                // source.
                ddw = new nuT(nij.dmt.a(), "data source=file:" + cacheFile);
                ddw.SetConnection(connection);
            }

            // Only LastAccessTime is updated, so the 30-day check above, which reads
            // LastWriteTime, still counts from the last write.
            FileInfo f = new FileInfo(cacheFile);
            if (f.Exists != false)
            {
                f.LastAccessTime = DateTime.Now;
            }
        }


        /// <summary>
        /// Builds cacheKey once, or again when forceRebuild is true. The key starts as
        /// connection.Pe(true), and ;name=value is appended for each connection property whose
        /// value is not a string, with the value passed through HashCodeProxy.K. A null value
        /// counts as not a string and is appended, while string-valued properties add nothing here.
        /// Connections with equal keys later share one schema cache in ddr and one nHR.
        /// </summary>
        public void S(bool forceRebuild)
        {
            if (forceRebuild || StringTools.jd(cacheKey))
            {
                object key = connection.Pe(true);
                nS<string> names = connection.ListConnectionPropertyNames().x();
                try
                {
                    while (names.MoveNext())
                    {
                        string name = names.i;
                        object value = connection.H(name);
                        if (!(value is String))
                        {
                            key = (string) key + ";" + name + "=" +
                                  HashCodeProxy.K<object>(value, '˿', 676);
                        }
                    }
                }
                finally
                {
                    if (names != null)
                    {
                        ((IDisposable) names).Dispose();
                    }
                }

                // The key is stored only after every property was read, so an exception while
                // reading leaves the previous key in place.
                cacheKey = (string) key;
            }
        }


        /// <summary>
        /// Return the current query cache size
        /// </summary>
        public int D()
        {
            // Returns -1 until L finds a querycache property or B is called.
            return queryCacheSize;
        }

        /// <summary>
        /// Reads two connection properties. A querycache string for which aR.h gives more than zero
        /// sets queryCacheSize from aR.h; the field is reset to 0 first, and any exception becomes
        /// a ConnectionException. A positive size then takes the nHR found by nHR.a for cacheKey,
        /// or one made by nHR.B, so S should run first. schemacacheduration sets settings.e the
        /// same way. Missing properties leave the earlier values, such as -1 and 3600 from the
        /// constructor.
        /// </summary>
        public void L()
        {
            object value = connection.GetConnectionProperty("querycache");
            if (value as string != null && aR.h<string>(value as string, 'ɕ', 'Ȱ') > 0)
            {
                queryCacheSize = 0;
                try
                {
                    queryCacheSize = aR.h<string>(value as string, 'ˡ', 'ʇ');
                }
                catch (Exception)
                {
                    throw ProviderMessages.T("ConnectionException", "The QueryCache property requires a numeric value.", new object[0]);
                }

                if (queryCacheSize > 0)
                {
                    ddv = nHR.a(cacheKey);
                    if (ddv == null)
                    {
                        ddv = nHR.B(cacheKey);
                    }
                }
            }

            value = connection.GetConnectionProperty("schemacacheduration");
            if (value is String && aR.h<string>(value as string, 'Ƒ', 'Ǵ') > 0)
            {
                settings.e = 0;
                try
                {
                    settings.e = aR.h<string>(value as string, '͖', '̰');
                }
                catch (Exception)
                {
                    // Translate to a cache connection exception
                    throw ProviderMessages.T("ConnectionException", "The SchemaCacheDuration property requires an integer value.", new object[0]);
                }
            }
        }

        /// <summary>
        /// Handles cache transaction commands and otherwise replicates
        /// the results of the query into the cache.
        /// </summary>
        /// <param name="queryId"></param>
        /// <param name="cache"></param>
        /// <param name="criteria"></param>
        /// <param name="parameters"></param>
        /// <returns>IDataReader</returns>
        public IResultCursor s(string queryId, nuT cache, ERg criteria, StatementParameterList parameters)
        {
            // owner is the connection's mE() result, cast with as. BeginCacheTransaction builds
            // the new transaction cache through that object's K, so its settings, not this
            // instance's, decide the cache provider and connection string.
            object owner = connection.mE();
            object result;

            // Begin, commit and rollback are tested in that order, and each returns an nBB of 0.
            // Only when none matches is the statement run as a query.
            if (criteria.ns())
            {
                result = BeginCacheTransaction(owner as nHk, criteria);
            }
            else if (criteria.nh())
            {
                result = CommitCacheTransaction(criteria);
            }
            else if (criteria.nM())
            {
                result = RollbackCacheTransaction(criteria);
            }
            else
            {
                // With a transaction id, the passed cache is replaced by the cache that
                // BeginCacheTransaction stored under the same ResultColumn.F-transformed id. An
                // unknown id throws ExecutionException before anything runs.
                if (StringTools.jd(criteria.nF()) == false)
                {
                    cache = transactionCaches.e(ResultColumn.F<string>(criteria.nF(), 89, 'd'));
                    if (cache == null)
                    {
                        throw ProviderMessages.T("ExecutionException", "The transaction [{0}] does not exist.",
                            new object[] { criteria.nF() });
                    }
                }

                // When ol() is true, the table of criteria.nk() is mapped to the name
                // criteria.nz() in the cache before replication.
                if (criteria.ol())
                {
                    ApplyTargetTable(cache, criteria);
                }

                // Without query text from nV(), nothing is read and a count of 0 is returned.
                if (criteria.nV() == null)
                {
                    result = new nBB(0);
                }
                else
                {
                    result = ReplicateQuery(queryId, cache, criteria, parameters);
                }
            }

            return result as IResultCursor;
        }


        /// <summary>
        /// Executes an update query and reflects the affected rows in the cache.
        /// </summary>
        /// <param name="queryId"></param>
        /// <param name="cache"></param>
        /// <param name="criteria"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public IResultCursor T(string queryId, nuT cache, ERg criteria, StatementParameterList parameters)
        {
            // Runs the update SQL that nTw builds from criteria.nV(), then streams the returned
            // rows into the cache for criteria.nk(). If cache.N rejects the table, 0 is returned
            // at once; the finally block still closes the reader, and cache.P is not called. The
            // result counts only rows after which cache.K() is above zero: 5 rows read, with 3 of
            // them leaving cache.K() positive, give 3.
            int rowsAffected = 0;
            object builder = nTw.P();
            object sql = (builder as nTw).qf(criteria.nV());
            object table = criteria.nk();

            object command = new nLT().lV(connection, 1, sql as string);
            object reader = null;
            try
            {
                reader = ((nLX) command).tA(parameters);
                if (cache.N(table as StatementTable) == false)
                {
                    return new nBB(0);
                }

                // dropMissing is false whenever nG() is true; otherwise it follows the cache's dmd
                // flag or nq(). cacheSchema is on when either nd() or the cache's w flag is on.
                bool dropMissing = !criteria.nG() && (cache.N().dmd || criteria.nq());
                bool cacheSchema = criteria.nd() || cache.N().w;
                cache.S(table as StatementTable, ((nLX) command).tY().Q(), ((IResultCursor) reader).GetMetadata(), dropMissing, cacheSchema);

                int count = 0;
                while (((IResultCursor) reader).Next())
                {
                    cache.K((IResultCursor) reader);
                    if (cache.K() > 0)
                    {
                        count++;
                    }
                }

                // cache.P receives true after all rows were applied. It receives false when any
                // step throws, and the exception is then rethrown unchanged.
                cache.P(true);
                rowsAffected = count;
            }
            catch (Exception)
            {
                cache.P(false);
                throw;
            }
            finally
            {
                if (reader != null)
                {
                    ((IResultCursor) reader).Close();
                }
            }
            return new nBB(rowsAffected);
        }

        /// <summary>
        /// Each call creates a new nuT from the current properties: provider wF, connection string
        /// ww, database type from cachedbtype, execution properties wI and cache schema wn. An
        /// unrecognized cachedbtype throws here. BeginCacheTransaction calls this once per
        /// transaction, so each transaction gets its own cache object.
        /// </summary>
        public nuT K()
        {
            nuT cache =
                new nuT(wF(), ww(), GetCacheDbType(), wI(), wn());
            cache.SetConnection(connection);
            cache.R = connection;
            return cache;
        }

        /// <summary>
        /// Sets the query cache size. The QueryCache connection property is written only when the
        /// size changes: the size joined with "" for a positive size, and null otherwise. A
        /// positive size then makes sure ddv exists for cacheKey, and 0 or less clears ddv. For
        /// example, B(100) after the initial -1 writes the property and obtains ddv, and a later
        /// B(0) writes null and drops ddv.
        /// </summary>
        public void B(int size)
        {
            if (queryCacheSize != size)
            {
                queryCacheSize = size;
                connection.Q("QueryCache", (queryCacheSize > 0 ? (object) ConcatProxy.K<object, object>(size, "", '̏', 'Ͱ') : null));
            }


            if (queryCacheSize > 0)
            {
                if (ddv == null)
                {
                    ddv = nHR.a(cacheKey);
                    if (ddv == null)
                    {
                        ddv = nHR.B(cacheKey);
                    }
                }
            }
            else
            {
                ddv = null;
            }
        }



        /// <summary>
        /// Returns a lock object that is unique to a database.
        /// </summary>
        /// <param name="database"></param>
        /// <returns></returns>
        public static object E(string database)
        {
            // Returns one lock object per transformed database name, created on first request and
            // kept in ddq. The lookup and the insert happen under a single syncRoot lock, so two
            // callers asking for a new name at once get the same object.
            object result;
            lock (syncRoot)
            {
                string key = ResultColumn.F<string>(database, 693, 'ʈ');
                object lockObject;
                if (OrdinalKeyList.b<object, Hashtable>(ddq, key, 835, '͇'))
                {
                    lockObject = ddq.e(key);
                }
                else
                {
                    lockObject = new object();
                    ddq.t(key, lockObject);
                }

                result = lockObject;
            }

            return result;
        }

        /// <summary> 
        /// Replaces the rows of a cache table with the given rows.
        /// </summary>
        /// <param name="database"></param>
        /// <param name="table"></param>
        /// <param name="rows"></param>
        /// <param name="tableFilter"></param>
        /// <returns>bool</returns>
        public bool f(nug database, StatementTable table, ng<IScriptItem> rows, string tableFilter)
        {
            // Replaces the rows of a cache table and reports success. It returns false without
            // touching the database when the database, rows or table is null, when rows is empty,
            // or when EwT.t of the table and "" is true. The filter is transformed by
            // ResultColumn.F when wI().R is set, then by Http2ConnectionState.T when dml is set,
            // so both can apply. Any exception, from the delete or from H, yields false instead of
            // propagating.
            bool isSuccess = false;

            if (database != null && rows != null && rows.h() != 0 && table != null && EwT.t<object, object>(table, "", 879, 850) == false)
            {
                if (wI().R)
                {
                    tableFilter = ResultColumn.F<string>(tableFilter, 535, 'Ȫ');
                }

                if (wI().dml)
                {
                    tableFilter = Http2ConnectionState.T<string>(tableFilter, 28, ';');
                }

                try
                {
                    // Deletion runs only when nuS.Q finds the table in the cache schema wn(). A
                    // table not found there is left for H to create.
                    if (nuS.Q(database, table, wn()))
                    {
                        string deleteSql;
                        if (tableFilter != null && aR.h<string>(tableFilter, 'ϛ', 'ξ') > 0)
                        {
                            // The filter is treated as a value of the tablename column, with each
                            // single quote doubled, so a'b becomes the clause tablename = 'a''b'.
                            tableFilter = RvB.J<string, string, string>("tablename = '", tableFilter.Replace("'", "''"), "'", 'Ʊ', 391) as string;
                            deleteSql = StringTools.RO("DELETE FROM {0} WHERE ({1})", new string[] { database.Du(table), tableFilter }) as string;
                        }
                        else
                        {
                            // With no filter every row of the table is deleted.
                            deleteSql = "DELETE FROM " + database.Du(table);
                        }
                        nuS.w(database, deleteSql);
                    }

                    // H inserts after the delete. Its own failure comes back as a false return
                    // rather than an exception.
                    isSuccess = H(database, table, rows);
                }
                catch (Exception)
                {
                    isSuccess = false;
                }
            }

            return isSuccess;
        }

        /// <summary>
        /// These wrappers forward to the private Save and Load methods with cacheKey and
        /// settings.e. With settings.e at 0, a Save also fills the local dds and a Load reads dds
        /// with DefaultCacheDuration; otherwise loads use the shared cache with settings.e.
        /// </summary>
        public void N(string[] catalogs)
        {
            SaveCatalogs(cacheKey, catalogs, settings.e);
        }

        public string[] r()
        {
            object catalogs = LoadCatalogs(cacheKey, settings.e);
            return (string[])catalogs;
        }

        public void w(string catalog, SchemaDescription[] schemas)
        {
            SaveSchemas(cacheKey, catalog, schemas, settings.e);
        }

        public SchemaDescription[] a(string catalog)
        {
            object schemas = LoadSchemas(cacheKey, catalog, settings.e);
            return schemas as SchemaDescription[];
        }

        public void T(string catalog, string schema, string filter, TableDescription[] tables, nYR type)
        {
            SaveTables(cacheKey, catalog, schema, filter, tables, type, settings.e);
        }

        public void Q(string catalog, string schema, string filter, ProcedureDescription[] procedures)
        {
            SaveProcedures(cacheKey, catalog, schema, filter, procedures, settings.e);
        }

        public TableDescription[] r(SchemaDescription schema, string filter, nYR type)
        {
            object items = LoadTables(cacheKey, schema, filter, type, settings.e);
            return items as TableDescription[];
        }

        /// <summary>
        /// LoadProcedures takes the schema and filter first and the key third, unlike the other
        /// private Load methods.
        /// </summary>
        public ProcedureDescription[] D(SchemaDescription schema, string filter)
        {
            object procedures = LoadProcedures(schema, filter, cacheKey, settings.e);
            return procedures as ProcedureDescription[];
        }

        public void O(StatementTable table, ColumnDescription[] columns)
        {
            SaveColumns(cacheKey, table, columns, settings.e);
        }

        public void a(StatementTable table, ESv[] indexes)
        {
            SaveIndexes(cacheKey, table, indexes, settings.e);
        }

        public void C(StatementTable procedure, ProcedureParameterDescription[] parameters)
        {
            SaveParameters(cacheKey, procedure, parameters, settings.e);
        }

        public ColumnDescription[] u(StatementTable table)
        {
            object columns = LoadColumns(cacheKey, table, settings.e);
            return (ColumnDescription[])columns;
        }

        public ESv[] D(StatementTable table)
        {
            object items = LoadIndexes(cacheKey, table, settings.e);
            return (items as ESv[]);
        }

        public ProcedureParameterDescription[] T(StatementTable procedure)
        {
            object items = LoadParameters(cacheKey, procedure, settings.e);
            return (items as ProcedureParameterDescription[]);
        }

        /// <summary>
        /// Creates R on first use and returns that same object afterwards. T releases it but does
        /// not clear the field.
        /// </summary>
        public nwF y()
        {
            object result;
            if (R == null)
            {
                R = new nwF(null);
                R.SetConnection(connection);
            }

            result = R;
            return (nwF) result;
        }

        /// <summary>
        /// Create a temporary database
        /// </summary>
        public nuT X()
        {
            // Creates and opens the temporary database ddu. A missing tempdblocation, or one for
            // which aR.h gives 0 or less, becomes :memory:, which is then placed after data
            // source=file: like any path. The provider is DefaultCacheProvider regardless of
            // cacheprovider, and the dmh flag of the properties is cleared before B() runs.
            // Failures are logged at level 3 and rethrown as ConnectionException carrying the
            // message.
            object location =
                connection.GetConnectionProperty("tempdblocation");
            try
            {
                if ((location as string) == null ||
                    aR.h<string>((location as string), 'ʄ', 'ˡ') <=
                    0)
                {
                    location = ":memory:";
                }


                ddu = new nuT(DefaultCacheProvider, TwoPartConcatProxy.B<string, string>("data source=file:", location as string, 'Ŧ', 374) as string);
                ddu.SetConnection(connection);

                niL properties = new niL();
                properties.dmh = false;
                ddu.v(properties);
                ddu.B();
            }

            catch (Exception exception)
            {
                string message =
                    TwoPartConcatProxy.B<string, string>("Temp database creation failed. Error: ", StringTools.FK(exception), 'ψ', 984) as string;
                connection.et(message, 3);
                throw ProviderMessages.T("ConnectionException",
                    "Temp database creation failed. Error: {0}", new object[] { StringTools.FK(exception) });
            }


            connection.et("Temp database created successfully.", 3);
            return ddu;
        }

        /// <summary>
        /// Opens a database through nuS.C with the current execution properties and returns it. It
        /// returns null when nuS.C throws, so callers test for null instead of catching.
        /// </summary>
        public nug T(string provider, string connectionString)
        {
            object x = null;
            try
            {
                x = nuS.C(provider, connectionString, wI());
            }
            catch (Exception)
            {
                x = null;
            }

            return (nug) x;
        }


        public void X(nug con)
        {
            // A null database is ignored, so the result of T can be passed straight in.
            if (con != null)
            {
                con.un();
            }
        }

        /// <summary>
        /// Reads all rows of a cache table into records. It returns null, not an empty list, when
        /// the table or database is null or when aR.h of table.v() is 0. A table that nuS.Q does
        /// not find gives an empty list. Any exception clears what was read, calls nuS.J with its
        /// errors ignored, and also returns an empty list.
        /// </summary>
        public ng<IScriptItem> C(nug database, StatementTable table, string tableFilter)
        {
            ng<IScriptItem> items = new ng<IScriptItem>();

            if (table == null || aR.h<string>(table.v(), 'Ĵ', 'ő') == 0 || database == null)
            {
                return null;
            }
            else
            {
                if (tableFilter == null)
                {
                    tableFilter = "";
                }

                string tableName = table.f();
                // The name and filter are transformed by ResultColumn.F when wI().R is set, or
                // else by Http2ConnectionState.T when dml is set. Unlike in f, only one of the two
                // applies.
                if (wI().R)
                {
                    tableName = ResultColumn.F<string>(tableName, 222, 'ã');
                    tableFilter = ResultColumn.F<string>(tableFilter, 303, 'Ē');
                }
                else if (wI().dml)
                {
                    tableName = Http2ConnectionState.T<string>(tableName, 685, 'ʊ');
                    tableFilter = Http2ConnectionState.T<string>(tableFilter, 23, '0');
                }

                // The new StatementTable carries the transformed name in both name positions and
                // keeps y() and v() of the original.
                table = new StatementTable(table.y(), table.v(), tableName, tableName);

                try
                {
                    if (nuS.Q(database, table, wn()))
                    {
                        // The filter becomes database.DF("tablename") followed by = 'value', with
                        // single quotes doubled, before nuS.N builds the select.
                        if (tableFilter != null && aR.h<string>(tableFilter, 'Ϣ', '·') > 0)
                        {
                            tableFilter = FL.t<string, string, string, string>(database.DF("tablename"), "= '", tableFilter.Replace("'", "''"), "'", 588, 'Ș') as string;
                        }

                        string selectSql = nuS.N(database, table, tableFilter) as string;

                        database.f(selectSql, false);
                        database.uE();
                        // Column names come from database.Q(index) and values are converted with
                        // nXk.Y, with null and DBNull stored as "".
                        while (database.ur())
                        {
                            nnQ row = new nnQ(new IFeedElement());
                            row.L(true);

                            int columnCount = database.uY();

                            // Copy each column value
                            for (int index = 0; index < columnCount; index++)
                            {
                                object value = database.B(index);
                                if (value == null || value == DBNull.Value)
                                {
                                    value = "";
                                }

                                row.xz(database.Q(index), nXk.Y<object>(value, 189, 'ð'));
                            }

                            items.Add(row);
                        }
                    }
                }
                catch (Exception)
                {
                    items.Clear();
                    try
                    {
                        nuS.J(database, table);
                    }
                    catch (Exception)
                    {
                    }

                }
            }

            return items;
        }


        /// <summary>
        /// Writes rows into a cache table, creating the table when it is missing, and returns true
        /// only when every row was inserted. The column set comes from the first row's YY() names,
        /// each declared with database.g("string", 2000). Values of every row are then read by
        /// those names, in that order.
        /// </summary>
        public bool H(nug database, StatementTable table, ng<IScriptItem> rows)
        {
            string tableName = table.f();
            if (wI().R)
            {
                tableName = ResultColumn.F<string>(tableName, 823, '̊');
            }
            else if (wI().dml)
            {
                tableName = Http2ConnectionState.T<string>(tableName, 297, 'Ď');
            }

            table = new StatementTable(table.y(), table.v(), tableName, tableName);

            bool isSuccess = false;
            string parameterPrefix = database.ua() as string;
            int parameterIndex = 1;

            if (database == null || rows == null || rows.h() == 0 ||
                table == null || EwT.t<object, object>(table, "", 181, 136))
            {
                return isSuccess;
            }

            try
            {
                // ALL OR NOTHING
                string columnDefinitions = "";
                string columnList = "";
                string parameterList = "";
                p columns = new p();

                string[] names = rows.Get(0).YY() as string[];
                for (int index = 0; index < names.Length; index++)
                {
                    string name = names[index];

                    // A comma goes in before every column except the first, judged by whether
                    // columnList is still empty.
                    if (StringEqualsProxy.Q<string, string>(columnList, "", 487, 477) == false)
                    {
                        // add comma
                        columnDefinitions = TwoPartConcatProxy.B<string, string>(columnDefinitions, ",", 'ɐ', 576) as string;
                        columnList = TwoPartConcatProxy.B<string, string>(columnList, ",", 'Ϧ', 1014) as string;
                        parameterList = TwoPartConcatProxy.B<string, string>(parameterList, ",", 'ɰ', 608) as string;
                    }

                    ListAddProxy.R<object, ArrayList>(columns, name, 894, 797);
                    columnDefinitions = FL.t<string, string, string, string>(columnDefinitions, database.DF(name), " ",
                        database.g("string", 2000), 450, 'Ɩ') as string;
                    columnList = TwoPartConcatProxy.B<string, string>(columnList, database.DF(name), 'ŉ', 345) as string;
                    // Parameter names are parameterPrefix, the letter p and a counter starting at
                    // 1. Three columns give prefix+p1, prefix+p2 and prefix+p3, matching the
                    // insert's column order.
                    parameterList = SystemCertificateStore.B(new object[] { parameterList, parameterPrefix, "p", parameterIndex++ }, 'ϥ', 961) as string;
                }

                string insertSql = EkR.f(new string[] { "INSERT INTO ", database.Du(table), " (", columnList, ") VALUES (", parameterList, ")" }, 'S', 117) as string;
                string createSql = EkR.f(new string[] { "CREATE TABLE ", database.Du(table), " (", columnDefinitions, ")" }, 'ĸ', 286) as string;

                // The create statement runs only when nuS.Q cannot find the table in the cache
                // schema wn(). An existing table keeps its own column definitions.
                if (nuS.Q(database, table, wn()) == false)
                {
                    nuS.w(database, createSql);
                }

                nS<IScriptItem> enumerator = rows.x();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        IScriptItem row = enumerator.i;
                        p values = new p();
                        for (int column = 0; column < columns.R(); column++)
                        {
                            string columnName = columns.c(column) as string;
                            object value = row.YY(columnName);

                            // Each value is cast to string. A value of another type throws
                            // InvalidCastException, which ends the loop and leads to the catch
                            // below.
                            ListAddProxy.R<object, ArrayList>(values, (string) value, 97, 2);
                        }

                        nuS.i(database, insertSql, values);
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable) enumerator).Dispose();
                    }
                }

                isSuccess = true;
            }
            catch (Exception)
            {
                // On any failure, nuS.J runs for the table and false is returned, even when some
                // rows had already been inserted.
                if (database != null)
                {
                    nuS.J(database, table);
                }
            }

            return isSuccess;
        }   


        /// <summary>
        /// Refresh the cache
        /// </summary>
        public void J()
        {
            // Refreshes with 7200 seconds, so every shared schema cache and the local dds receive
            // a(7200).
            RefreshSchemaCaches(DefaultCacheDuration);
        }


	    /// <summary>
	    /// The method return the final physical file for the cache datasource.
	    /// </summary>
	    /// <returns></returns>
	    public string Z()
	    {
	        // Picks the cache file path. A nonempty value of StringTools.Kv on connection.mV()
	        // wins at once, joined with databaseFileName. Otherwise, under syncRoot, the file name
	        // becomes the ETE.f assembly's name plus .db. When ROZ.b is false, a file at
	        // connection.u(filename, true) is opened or created, then closed and deleted; if that
	        // succeeds, its path is returned. Otherwise the path is a fixed subfolder of the
	        // application data folder joined with the file name, with the folder created if
	        // needed, or "" when that fails.
	        connection.mw();

	        string path = "";
	        object baseDirectory = connection.mV();
	        string requestedPath = StringTools.Kv((string) baseDirectory) as string;

	        string physicalDirectory = connection.u(connection.mV(), false) as string;
	        if (StringTools.jd(requestedPath) == false)
	        {
	            return StringTools.T(requestedPath, databaseFileName) as string;
	        }

	        if (StringTools.jd(physicalDirectory) == false)
	        {
	            StringTools.T(physicalDirectory, databaseFileName);
	        }

	        // Attempt to write to the path, should there be an exception, write to the app data directory
	        string filename = "cache.db";
	        // useExceptionPath becomes true only after the probe file opened. Any failure before
	        // that leaves it false and sends control to the application data folder path below.
	        bool useExceptionPath = false;
	        FileStream fs = null;
	        lock (syncRoot)
	        {
	            try
	            {
	                // See if there is an assembly name qualifier for the file system to save off.
	                object assembly = ETE.f('Æ', 229);

	                // If getting the assembly or its name throws, filename keeps cache.db, and the
	                // fallback path uses that name.
	                filename = TwoPartConcatProxy.B<string, string>(nQv.f<System.Reflection.AssemblyName>(nnT.b<System.Reflection.Assembly>(assembly as System.Reflection.Assembly, 'ʌ', 748), 'ƀ', 393), ".db", 'ʊ', 666) as string;
	                if (ROZ.b<System.Reflection.Assembly>((System.Reflection.Assembly) assembly, 'Ȁ', 587) == false)
	                {
	                    path = connection.u(filename, true) as string;
	                    fs = FSL.R<string>(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, 285, 341) as FileStream;
	                    useExceptionPath = true;
	                }
	            }
	            catch (Exception)
	            {
	            }
	            finally
	            {
	                // The probe file is closed and deleted whether or not later steps failed, so
	                // testing the location leaves no file behind. A failing delete is ignored.
	                if (fs != null)
	                {
	                    fs.Close();
	                    try
	                    {
	                        File.Delete(path);
	                    }
	                    catch
	                    {
	                    }
	                }
	            }
	        }

	        if (useExceptionPath == false)
	        {
	            try
	            {
	                // Reached when the probe was skipped or failed. Any path set during the probe
	                // attempt is overwritten here.
	                string lpath = Path.Combine(FgO.y(Environment.SpecialFolder.ApplicationData, 361, 257) as string, "EvdeFen");

	                path = Path.Combine(lpath, filename);

	                if (Directory.Exists(lpath) == false)
	                {
	                    Directory.CreateDirectory(lpath);
	                }
	            }
	            catch (Exception)
	            {
	                path = "";
	            }
	        }

	        return path;
	    }

	    /// <summary>
	    /// Returns the cache provider, defaulting to the SQLite provider.
	    /// </summary>
	    public string wF()
	    {
	        // Returns the cacheprovider property when it is a string for which aR.h is nonzero,
	        // and DefaultCacheProvider otherwise.
	        object value = null;
	        value = connection.GetConnectionProperty("cacheprovider");
	        if (value == null ||
	            (value as string) == null ||
	            aR.h<string>((string) value, '˟', 'ʺ') == 0)
	        {
	            return DefaultCacheProvider;
	        }


	        return (string) value;
	    }

	    /// <summary>
	    /// The method creates a runtime connection string based upon the
	    /// provider, connection and location of the cache source.
	    /// If no cache connection is given for the default provider, the
	    /// connection is built from the cache location or the default cache file.
	    /// </summary>
	    /// <returns> The runtime connection string based upon cache provider,
	    /// connection, and location</returns>
	    public string ww()
	    {
	        // Returns the cache connection string. A cacheconnection value that StringTools.jd
	        // does not flag is returned unchanged. A flagged one is also returned unchanged,
	        // possibly null, for a provider other than the default. For the default provider, the
	        // location comes from wU, or else from Z, whose path is written back to cachelocation.
	        // When FileExistsProxy.x reports that location as existing, kwo170n.L.T and
	        // databaseFileName are appended, and the result is prefixed with data source=file:.
	        string provider = wF();
	        object realConnection = connection.GetConnectionProperty("cacheconnection");
	        if (StringTools.jd(realConnection as string) &&
	            StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(provider, 360, 'ŏ'),
	                Http2ConnectionState.T<string>(DefaultCacheProvider, 495, 'ǈ'), 45, 23))
	        {
	            realConnection = wU();
	            if (StringTools.jd(realConnection as string))
	            {
	                realConnection = Z();
	                // Stores the path chosen by Z in the cachelocation property, where wU reads it
	                // on later calls.
	                connection.Q("cachelocation", (realConnection as String));
	            }


	            if (FileExistsProxy.x<string>((realConnection as string), 'Ξ', 900))
	            {
	                realConnection = RvB.J<string, string, string>(realConnection as string, kwo170n.L.T, databaseFileName, 'ʐ', 678);
	            }


	            realConnection = "data source=file:" + (realConnection as string);
	        }


	        return realConnection as string;
	    }

	    /// <summary>
	    /// Returns the cache location
	    /// </summary>
	    /// <returns></returns>
	    public string wU()
	    {
	        // Reads cachelocation and passes it through nvL.PC, returning null when the result is
	        // not a string.
	        object location = connection.GetConnectionProperty("cachelocation");
	        location = nvL.PC(location as string);
	        return (location as string);
	    }

	    /// <summary>
	    /// The method returns the current execution context, which contains promoted
	    /// properties for manipulation.
	    /// </summary>
	    /// <returns>nar</returns>
	    public niL wI()
	    {
	        // Rebuilds the execution properties from connection.Pe(false) on every call. When
	        // niL.f throws, a default niL is returned, so callers get an object either way.
	        // Callers such as f, C and H call this several times and get a separately parsed
	        // object each time.
	        object properties;
	        try
	        {
	            properties = niL.f(connection.Pe(false));
	        }
	        catch (Exception)
	        {
	            properties = new niL();
	        }

	        return (properties as niL);
	    }

	    /// <summary>
	    /// The method caches a list of catalogs.
	    /// </summary>
	    /// <param name="key">The key of the shared schema cache.</param>
	    /// <param name="catalogs">The catalogs to write to the cache.</param>
	    /// <param name="duration">The cache duration.</param>
        private void SaveCatalogs(string key, string[] catalogs, int duration)
        {
            // Null or empty lists are not cached. Otherwise the shared cache is always written.
            // With duration 0 the local dds is written as well, matching LoadCatalogs, which reads
            // dds in that case. The count is logged at level 2.
            if (catalogs == null || catalogs.Length == 0)
            {
                return;
            }

            nHE cache = GetSchemaCache(key, (IConnectionInfo) connection);
            cache.m(catalogs);

            if (duration == 0)
            {
                dds.m(catalogs);
            }

            connection.et(StringConcatProxy.K<object, object, object>("Caching ", catalogs.Length, " catalogs.", 'ì', 188), 2);
        }


		/// <summary>
	    /// The method returns a list of catalogs from the cache.
	    /// </summary>
	    /// <param name="key">The key of the shared schema cache.</param>
	    /// <param name="duration">The cache duration.</param>
        private string[] LoadCatalogs(string key, int duration)
        {
            // A nonzero duration reads the shared cache with that duration, and 0 reads the local
            // dds with DefaultCacheDuration. With settings.e at 3600 that is the shared .r(3600);
            // at 0 it is dds.r(7200). The count is logged only when an array came back.
            object catalogs;
            if (duration != 0)
            {
                catalogs =
                    GetSchemaCache(key, (IConnectionInfo) connection).r(duration);
            }
            else
            {
                catalogs = dds.r(DefaultCacheDuration);
            }

            if (catalogs as String[] != null)
            {
                connection.et(StringConcatProxy.K<object, object, object>("Retrieved ", (catalogs as string[]).Length, " cached catalog.", '͗', 775), 2);
            }

            return (catalogs as string[]);
        }

	    /// <summary>
	    /// Returns a label for the catalog name.
	    /// </summary>
	    /// <param name="catalog"></param>
	    /// <returns></returns>
	    private string CatalogLabel(string catalog)
	    {
	        object label;
	        // Gives log messages a placeholder for a null catalog; SchemaLabel below does the same
	        // for schemas.
	        if (catalog == null)
	        {
	            label = "(NoCatalogSpecified)";
	        }
	        else
	        {
	            label = catalog;
	        }

	        return (label) as string;
	    }

	    /// <summary>
	    /// Returns a label for the schema name.
	    /// </summary>
	    /// <param name="schema"></param>
	    /// <returns></returns>
	    private string SchemaLabel(string schema)
	    {
	        object label;
	        if (schema == null)
	        {
	            label = "(NoSchemaSpecified)";
	        }
	        else
	        {
	            label = schema;
	        }

	        return (label) as string;
	    }

        private void SaveSchemas(string key, string catalog, SchemaDescription[] schemas, int duration)
        {
            // Nothing is cached when there are no schemas, or when the catalog is null or aR.h of
            // it is 0, so schemas are cached only under a named catalog.
            if (schemas == null || schemas.Length == 0 || catalog == null ||
                aR.h<string>(catalog, 'ǘ', 'ƽ') == 0)
            {
                return;
            }


            nHE cache = GetSchemaCache(key, (IConnectionInfo) connection);
            cache.E(catalog, schemas);


            if (duration == 0)
            {
                dds.E(catalog, schemas);
            }

            connection.et(SystemCertificateStore.B(new object[] { "Caching ", schemas.Length, " schemas of the catalog ", CatalogLabel(catalog), "." }, '\u008A', 174), 2);
        }

        private SchemaDescription[] LoadSchemas(string key, string catalog, int duration)
        {
            object items;

            if (duration != 0)
            {
                items =
                    GetSchemaCache(key, (IConnectionInfo) connection).a(catalog, duration);
            }
            else
            {
                items = dds.a(catalog, DefaultCacheDuration);
            }

            // The array returned is nwZ.bA's result rather than the cached array itself, and the
            // logged count is taken from that result.
            if (items as SchemaDescription[] != null)
            {
                items = nwZ.bA((SchemaDescription[]) items);
                connection.et(SystemCertificateStore.B(new object[] { "Retrieved ", ((SchemaDescription[]) items).Length, " cached schema of the catalog ", CatalogLabel(catalog), "." }, '\u000B', 47), 2);
            }

            return items as SchemaDescription[];
        }

        private void SaveTables(string key, string catalog, string schema, string filter, TableDescription[] tables, nYR type, int duration)
        {
            // Only a null array is skipped; an empty one is still cached, unlike columns, indexes
            // and parameters. nYR.l stores through y and logs tables, nYR.K stores through h and
            // logs views, and any other type stores and logs nothing.
            if (tables == null)
            {
                return;
            }


            nHE cache = GetSchemaCache(key, (IConnectionInfo) connection);

            if (type == nYR.l)
            {
                cache.y(catalog, schema, filter, tables);


                if (duration == 0)
                {
                    dds.y(catalog, schema, filter, tables);
                }

                EF message = new EF();
                message.l("Caching ").l(tables.Length).l(" tables for ").l(CatalogLabel(catalog)).l(".").l(SchemaLabel(schema));
                connection.et(nXk.Y<object>(message, 266, 'Ň'), 2);
            }
            else if (type == nYR.K)
            {
                cache.h(catalog, schema, filter, tables);


                if (duration == 0)
                {
                    dds.h(catalog, schema, filter, tables);
                }

                EF message = new EF();
                message.l("Caching ").l(tables.Length).l(" views for ").l(CatalogLabel(catalog)).l(".")
                    .l(SchemaLabel(schema));
                connection.et(nXk.Y<object>(message, 994, 'ί'), 2);
            }
        }

        private void SaveProcedures(string key, string catalog, string schema, string filter, ProcedureDescription[] procedures, int duration)
        {
            // As with tables, an empty procedure array is cached; only null is skipped.
            if (procedures == null)
            {
                return;
            }


            nHE cache = GetSchemaCache(key, (IConnectionInfo) connection);
            cache.a(catalog, schema, filter, procedures);


            if (duration == 0)
            {
                dds.a(catalog, schema, filter, procedures);
            }

            EF message = new EF();
            message.l("Caching ").l(procedures.Length).l(" procedure for ").l(CatalogLabel(catalog)).l(".").l(SchemaLabel(schema));
            connection.et(nXk.Y<object>(message, 267, 'ņ'), 2);
        }

        private void SaveColumns(string key, StatementTable table, ColumnDescription[] columns, int duration)
        {
            // The guard checks table.f(), while the cache key is ResultColumn.F of table.L(), the
            // same key LoadColumns reads with. The log line uses table.f() at level 5.
            if (columns == null || columns.Length == 0 || table == null || aR.h<string>(table.f(), '͐', '̵') == 0)
            {
                return;
            }


            nHE cache = GetSchemaCache(key, (IConnectionInfo) connection);
            cache.D(ResultColumn.F<string>(table.L(), 461, 'ǰ'), columns);


            if (duration == 0)
            {
                dds.D(ResultColumn.F<string>(table.L(), 268, 'ı'), columns);
            }

            connection.et(string.Concat(new object[] { "Caching ", columns.Length, " columns of the table ", table.f(), "." }), 5);
        }

        private void SaveIndexes(string key, StatementTable table, ESv[] indexes, int duration)
        {
            if (indexes == null || indexes.Length == 0 || table == null || aR.h<string>(table.f(), '˗', 'ʲ') == 0)
            {
                return;
            }


            nHE cache = GetSchemaCache(key, (IConnectionInfo) connection);
            cache.w(ResultColumn.F<string>(table.L(), 869, '͘'), indexes);


            if (duration == 0)
            {
                dds.w(ResultColumn.F<string>(table.L(), 252, 'Á'), indexes);
            }

            connection.et(string.Concat(new object[] { "Caching ", indexes.Length, " indexes of the table ", table.f(), "." }), 5);
        }

        private void SaveParameters(string key, StatementTable procedure, ProcedureParameterDescription[] parameters, int duration)
        {
            // Parameters are keyed by ResultColumn.F of procedure.L(), matching LoadParameters. An
            // empty list or an empty name is not cached.
            string procedureName = procedure.L();

            if (parameters == null || parameters.Length == 0 || procedureName == null || aR.h<string>(procedureName, '©', 'Ì') == 0)
            {
                return;
            }

            nHE cache = GetSchemaCache(key, (IConnectionInfo) connection);
            cache.y(ResultColumn.F<string>(procedureName, 739, '˞'), parameters);

            if (duration == 0)
            {
                dds.y(ResultColumn.F<string>(procedureName, 666, 'ʧ'), parameters);

            }

            connection.et(string.Concat(new object[] { "Caching ", parameters.Length, " parameters of the procedure ", procedureName, "." }), 5);
        }

        private TableDescription[] LoadTables(string key, SchemaDescription schema, string filter, nYR type, int duration)
        {
            // A null schema returns null. schema.m() and schema.r() give the two name parts passed
            // to the cache, and each shows as NULL in the log when missing. A type other than
            // nYR.l or nYR.K leaves items null, so null is returned.
            if (schema == null)
            {
                return null;
            }


            object items = null;


            if (type == nYR.l)
            {
                if (duration != 0)
                {
                    items =
                        GetSchemaCache(key, (IConnectionInfo) connection)
                            .N(schema.m(), schema.r(), filter, duration);
                }
                else
                {
                    items = dds.N(schema.m(), schema.r(), filter, DefaultCacheDuration);
                }
            }
            else if (type == nYR.K)
            {
                if (duration != 0)
                {
                    items =
                        GetSchemaCache(key, (IConnectionInfo) connection)
                            .q(schema.m(), schema.r(), filter, duration);
                }
                else
                {
                    items = dds.q(schema.m(), schema.r(), filter, DefaultCacheDuration);
                }
            }

            if (items as TableDescription[] != null)
            {
                connection.et(SystemCertificateStore.B(new object[] { "Retrieved ", ((TableDescription[]) items).Length, " cached table of ",
                    schema.m() == null ? "NULL" : schema.m(), ".",
                    schema.r() == null ? "NULL" : schema.r() }, 'ľ', 282), 2);
            }

            return items as TableDescription[];
        }

        private ProcedureDescription[] LoadProcedures(SchemaDescription schema, string filter, string key, int duration)
        {
            if (schema == null)
            {
                return null;
            }


            object items = null;

            if (duration != 0)
            {
                items =
                    GetSchemaCache(key, (IConnectionInfo) connection)
                        .X(schema.m(), schema.r(), filter, duration);
            }
            else
            {
                items = dds.X(schema.m(), schema.r(), filter, DefaultCacheDuration);
            }

            if (items as ProcedureDescription[] != null)
            {
                connection.et(SystemCertificateStore.B(new object[] { "Retrieved ", ((ProcedureDescription[]) items).Length, " cached procedure of ",
                    schema.m() == null ? "NULL" : schema.m(), ".",
                    schema.r() == null ? "NULL" : schema.r() }, 'Ś', 382), 2);
            }

            return items as ProcedureDescription[];
        }

        private ColumnDescription[] LoadColumns(string key, StatementTable table, int duration)
        {
            // ResultColumn.F of table.L() is the key here, the same one SaveColumns stores under.
            // Found columns pass through nwZ.r before being returned and counted.
            object columns = null;

            if (duration != 0)
            {
                columns =
                    GetSchemaCache(key, (IConnectionInfo) connection)
                        .N(ResultColumn.F<string>(table.L(), 630, 'ɋ'), duration);
            }
            else
            {
                columns = dds.N(ResultColumn.F<string>(table.L(), 187, '\u0086'), DefaultCacheDuration);

            }

            if (columns as ColumnDescription[] != null)
            {
                columns = nwZ.r((ColumnDescription[]) columns);
                connection.et(SystemCertificateStore.B(new object[] { "Retrieved ", ((ColumnDescription[]) columns).Length, " cached columns of the table ", table.f(), "." }, '̅', 801), 5);
            }

            return columns as ColumnDescription[];
        }

        private ESv[] LoadIndexes(string key, StatementTable table, int duration)
        {
            object indexes = null;

            // Uses the same lookup as LoadColumns with the B methods, and a found array is
            // replaced by nwZ.Z's result.
            if (duration != 0)
            {
                indexes =
                    GetSchemaCache(key, (IConnectionInfo) connection)
                        .B(ResultColumn.F<string>(table.L(), 790, '̫'), duration);
            }
            else
            {
                indexes = dds.B(ResultColumn.F<string>(table.L(), 552, 'ȕ'), DefaultCacheDuration);
            }

            if (indexes as ESv[] != null)
            {                
                indexes = nwZ.Z(indexes as ESv[]);
                connection.et(SystemCertificateStore.B(new object[] { "Retrieved ", ((ESv[]) indexes).Length, " cached indexes of the table ", table.f(), "." }, '{', 95), 5);
            }

            return indexes as ESv[];
        }

        private ProcedureParameterDescription[] LoadParameters(string key, StatementTable procedure, int duration)
        {
            // procedure.L() keys the lookup the same way SaveParameters stores it, and a found
            // array is replaced by nwZ.D's result.
            string procedureName = procedure.L();

            object items = null;

            if (duration != 0)
            {
                items =
                    GetSchemaCache(key, (IConnectionInfo) connection)
                        .f(ResultColumn.F<string>(procedureName, 141, '°'), duration);
            }
            else
            {
                items = dds.f(ResultColumn.F<string>(procedureName, 112, 'M'), DefaultCacheDuration);

            }

            if (items as ProcedureParameterDescription[] != null)
            {
                items = nwZ.D((ProcedureParameterDescription[]) items);
                connection.et(SystemCertificateStore.B(new object[] { "Retrieved ", ((ProcedureParameterDescription[]) items).Length, " cached parameters of the procedure ", procedureName, "." }, 'đ', 309), 5);
            }

            return items as ProcedureParameterDescription[];
        }

        private void RefreshSchemaCaches(int duration)
        {
            // Holds syncRoot while every shared cache in ddr receives a(duration), which happens
            // only for a positive duration. Then dds receives a(DefaultCacheDuration) regardless
            // of the duration given.
            lock (syncRoot)
            {
                if (duration > 0)
                {
                    foreach (string key in ddr.Y())
                    {
                        ddr.e(key).a(duration);
                    }
                }

                dds.a(DefaultCacheDuration);
            }
        }

        private IResultCursor BeginCacheTransaction(nHk owner, ERg criteria)
        {
            // A null id, or one for which aR.h gives 0 or less, is rejected. An id already open
            // under its transformed key is rejected too, so one id cannot start two transactions
            // at once.
            if (criteria.nF() == null || aR.h<string>(criteria.nF(), '˂', 'ʧ') <= 0)
            {
                throw ProviderMessages.T("ExecutionException", "Transaction Id was missing.", new object[0]);
            }

            if (OrdinalKeyList.b<object, Hashtable>(transactionCaches, ResultColumn.F<string>(criteria.nF(), 847, 'Ͳ'), 447, 'ƻ'))
            {
                throw ProviderMessages.T("ExecutionException", "Transaction [{0}] is already open.",
                    new object[] { criteria.nF() });
            }


            // owner.K() builds a fresh cache for the transaction. It is stored in
            // transactionCaches before KeepAutoCommit is set and before B() and S().X(false) run
            // on it.
            nuT cache = owner.K();
            transactionCaches.t(ResultColumn.F<string>(criteria.nF(), 847, 'Ͳ'), cache);
            cache.KeepAutoCommit = true;
            cache.B();

            cache.S().X(false);

            return new nBB(0);
        }

        /// <summary>
        /// Commits and closes the transaction's cache, then removes it from transactionCaches, in
        /// that order. An unknown id throws ExecutionException. A failing commit or close
        /// propagates before the removal, so the entry stays.
        /// </summary>
        private IResultCursor CommitCacheTransaction(ERg criteria)
        {
            if (criteria.nF() == null || aR.h<string>(criteria.nF(), '̼', '͙') <= 0)
            {
                throw ProviderMessages.T("ExecutionException", "Transaction Id was missing.", new object[0]);
            }


            nuT cache = transactionCaches.e(ResultColumn.F<string>(criteria.nF(), 553, 'Ȕ'));
            if (cache == null)
            {
                throw ProviderMessages.T("ExecutionException", "The transaction [{0}] does not exist.",
                    new object[] { criteria.nF() });
            }


            cache.CommitTransaction();
            cache.E();

            transactionCaches.K(ResultColumn.F<string>(criteria.nF(), 108, 'Q'));

            return new nBB(0);
        }

        private IResultCursor RollbackCacheTransaction(ERg criteria)
        {
            // Uses the same checks and order as CommitCacheTransaction, with RollbackTransaction
            // in place of the commit.
            if (criteria.nF() == null || aR.h<string>(criteria.nF(), 'ç', '\u0082') <= 0)
            {
                throw ProviderMessages.T("ExecutionException", "Transaction Id was missing.", new object[0]);
            }


            nuT cache = transactionCaches.e(ResultColumn.F<string>(criteria.nF(), 150, '«'));
            if (cache == null)
            {
                throw ProviderMessages.T("ExecutionException", "The transaction [{0}] does not exist.",
                    new object[] { criteria.nF() });
            }


            cache.RollbackTransaction();
            cache.E();

            transactionCaches.K(ResultColumn.F<string>(criteria.nF(), 493, 'ǐ'));

            return new nBB(0);
        }

        private void ApplyTargetTable(nuT cache, ERg criteria)
        {
            object table = criteria.nk();
            object targetName = criteria.nz();

            // The target keeps y() and v() of criteria.nk() and uses criteria.nz() for both name
            // parts. cache.a receives the source table and this target.
            cache.a(table as StatementTable, new StatementTable(((StatementTable) table).y(), (table as StatementTable).v(), (string) targetName, (string) targetName));
        }

        private IResultCursor ReplicateQuery(string queryId, nuT cache, ERg criteria, StatementParameterList parameters)
        {
            // Streams the rows of criteria.nV() into the cache and returns an nBB with the number
            // of rows read. The SQL is regenerated by nTw with connection.mp(), and the flags are
            // derived from criteria and wI(). Every exception inside marks rolledBack, is logged
            // at level 0 and is rethrown. The finally block closes any log writer, passes the
            // outcome to cache.P and closes the reader.
            int cachedRows = 0;
            object table = criteria.nk();
            object builder = nTw.P();

            (builder as nTw).xw(connection.mp());

            ((nTw) builder).S(criteria.nV());
            object sql = (builder as nTw).L();

            // The reader opens in mode 2 when no() is true and in mode 0 otherwise.
            IResultCursor reader = OpenReader(sql as string, parameters,
                criteria.no() ? 2 : 0);

            niL properties = wI();

            // Each of these flags is on when either the criteria or the execution properties ask
            // for it.
            bool rebuildIndexes = criteria.np() || properties.dmo;

            bool dropTable = criteria.nn() || properties.b;

            // Cache schema
            bool cacheSchema = criteria.nd() || properties.w;

            // A dropped table never also drops missing rows: with nn() true, dropTable is true and
            // dropMissing is false whatever nG(), dmd or nq() say. Without a drop, nG() true
            // forces dropMissing off; otherwise dmd or nq() turns it on.
            bool dropMissing =
                !dropTable && (!criteria.nG() && (properties.dmd || criteria.nq()));

            // Whether failing rows are collected instead of stopping the replication
            bool continueOnError = criteria.nj() || properties.U;
            bool rolledBack = false;
            int rowCount = 0;

            // The override set by BM turns off dropping, index rebuild and dropMissing together;
            // cacheSchema and continueOnError keep their values.
            if (settings.j)
            {
                dropTable = false;
                rebuildIndexes = false;
                dropMissing = false;
            }

            // The log writer is used only when oA() is true and no() is false, so mode 2 readers
            // always go through the plain per-row path.
            bool useLogWriter = criteria.oA() && !criteria.no();

            // settings.K is replaced on every run, so w() reports values from the most recent
            // replication only, and an empty list when no column was selected.
            settings.K = new ng<string>();

            try
            {
                try
                {
                    // The table is dropped before the statement is built and before cache.o sets
                    // up the table from the reader's metadata.
                    if (dropTable)
                    {
                        cache.i(table as StatementTable);
                    }

                    ERE statement = BuildStatement(sql as string, reader);

                    // The writer is attached to the ddt of connection.mE() rather than to the
                    // cache passed in, though it is built over that cache. The finally block below
                    // clears it again.
                    if (useLogWriter)
                    {
                        connection.mE().ddt.dnp =
                            new nig(cache, reader.GetMetadata(), criteria);
                        connection.mE().ddt.dnp.w(criteria);
                        connection.mE().ddt.KeepAutoCommit = true;
                    }

                    cache.o(table as StatementTable, statement, reader.GetMetadata(), dropMissing, cacheSchema, settings.j);

                    if (rebuildIndexes)
                    {
                        cache.r();
                    }

                    EF errors = new EF();

                    // recordNumber stays -1 unless K lists the table, reading the FZ option plus
                    // the ReplicateQueryIndividualRecords property. In that case it is the first
                    // column index for which nuw.P is true, and that column's value from every row
                    // is added to settings.K.
                    int recordNumber = -1;

                    if (K(((StatementTable) table).f(), connection.GetConnectionProperty("ReplicateQueryIndividualRecords") as string))
                    {
                        for (int index = 0; index < nuw.T(reader); index++)
                        {
                            if (nuw.P(cache, reader, index))
                            {
                                recordNumber = index;
                                break;
                            }
                        }
                    }

                    bool hasRow = reader.Next();
                    while (hasRow)
                    {
                        // Before each row, a non-null queryId is checked with nQY.P. A false
                        // result throws, which counts as a failure and rolls back.
                        if (queryId != null && nQY.P(queryId) == false)
                        {
                            throw new Exception("Operation interrupted.");
                        }

                        if (recordNumber != -1)
                        {
                            settings.K.Add(nXk.Y<object>(nuw.B(reader, recordNumber), 595, 'Ȟ'));
                        }

                        // With the log writer, its K both handles the row and returns whether
                        // another row exists. Row errors on this path are not collected under
                        // continueOnError.
                        if (useLogWriter)
                        {
                            hasRow = connection.mE().ddt.dnp.K(reader, true);
                        }
                        else
                        {
                            try
                            {
                                // Rows go through cache.f when indexes are rebuilt or the table
                                // was dropped, and through cache.m otherwise.
                                if (rebuildIndexes || dropTable)
                                {
                                    cache.f(reader);
                                }
                                else
                                {
                                    cache.m(reader);
                                }
                            }
                            catch (Exception exception)
                            {
                                // With continueOnError, a failing row is recorded with its 1-based
                                // number and reading continues. For example, the third row gives
                                // Failed to cache row [3], followed by the error and the nCT.A
                                // separator. Once all rows are read, any recorded errors are
                                // thrown as one exception, so the run still fails and rolls back.
                                if (continueOnError)
                                {
                                    errors.l("Failed to cache row [").l(rowCount + 1).l("] ")
                                        .l(StringTools.FK(exception)).l(nCT.A('·', 241));
                                }
                                else
                                {
                                    throw;
                                }
                            }

                            hasRow = reader.Next();
                        }

                        // rowCount includes rows that failed under continueOnError, and nQY.i
                        // reports one more row for the query after each.
                        rowCount++;
                        nQY.i(queryId, 1L);
                    }


                    if (errors.x > 0)
                    {
                        throw new Exception(nXk.Y<object>(errors, 1009, 'μ'));
                    }

                    rolledBack = false;
                    cachedRows = rowCount;
                }
                catch (Exception exception)
                {
                    Exception failure = exception;
                    // When rows were already processed and nd() is true, the message gets the
                    // count added: a failure after 4 rows ends with Cache update affected: 4.
                    if (rowCount > 0 && criteria.nd())
                    {
                        failure = new Exception(SystemCertificateStore.B(new object[] { StringTools.FK(exception), " Cache update affected: ", rowCount, "." }, '`', 68));
                    }

                    connection.et(TwoPartConcatProxy.B<string, string>("Cache failed: ", StringTools.FK(failure), 'ǉ', 473) as string, 0);
                    rolledBack = true;
                    throw failure;
                }
            }
            finally
            {
                try
                {
                    // On failure, an active writer (dle true) is undone through X, then C with dli
                    // when dld is true, then D. On success the writer is finished with u(false).
                    // In both cases the field is cleared, so the next replication starts without a
                    // writer.
                    if (rolledBack)
                    {
                        if (connection.mE().ddt.dnp != null && connection.mE().ddt.dnp.dle)
                        {
                            connection.mE().ddt.dnp.X();
                            if (connection.mE().ddt.dnp.dld)
                            {
                                connection.mE().ddt.dnp.C(connection.mE().ddt.dnp.dli);
                            }

                            connection.mE().ddt.dnp.D();
                            connection.mE().ddt.dnp = null;
                        }
                    }
                    else
                    {
                        if (connection.mE().ddt.dnp != null)
                        {
                            connection.mE().ddt.dnp.u(false);
                            connection.mE().ddt.dnp = null;
                        }
                    }
                }
                finally
                {
                    // The inner finally makes sure cache.P gets the outcome even when cleaning up
                    // the writer throws. The reader is closed afterwards.
                    cache.P(!rolledBack);
                }

                reader.Close();
            }

            return new nBB(cachedRows);
        }

        private IResultCursor OpenReader(string sql, StatementParameterList parameters, int mode)
        {
            // Builds a command of kind 1 for the SQL and sets Q(1) on it when it is an naZ. It
            // then applies the mode through v and executes the command with the parameters through
            // tA.
            object command = new nLT().lV(connection, 1, sql);
            if (command is naZ)
            {
                ((naZ) command).Q(1);
            }


            ((nLX) command).v(mode);

            object reader =
                ((nLX) command).tA(parameters);
            return reader as IResultCursor;
        }

        private ERE BuildStatement(string sql, IResultCursor reader)
        {
            ICopyable statement;
            // For an nHj reader, the statement comes from the reader's K(). Otherwise EFX.m parses
            // the SQL, and when its a() part is present and a().Q() is true, nLw.B rewrites the
            // parse using the reader. The statement then gets WG with a context built on the
            // reader's metadata. A result that is not an ERE comes back as null.
            if (reader is nHj)
            {
                statement =
                    ((nHj) reader).K();
            }
            else
            {
                object parsed =
                    EFX.m(sql);
                if (((EFX) parsed).a() != null && ((EFX) parsed).a().Q())
                {
                    parsed =
                        nLw.B((EFX) parsed, reader);
                }

                nwu context = new nwu(connection, (nHT) null, new npw(reader.GetMetadata()));
                (parsed as EFX).Q().WG(context);
                statement =
                    ((EFX) parsed).Q();
            }


            return (statement as ERE);
        }

        private nip GetCacheDbType()
        {
            // Maps cachedbtype to an nip value. A missing property, or one for which aR.h gives 0
            // or less, yields nip.c, the same as Generic. Ek.p compares the value against MySQL,
            // SQLServer, Oracle, PostgreSQL and Generic, and anything else throws
            // ConnectionException quoting the value.
            object cacheDBType =
                connection.GetConnectionProperty("cachedbtype");
            // Set general as the default
            nip rtn =
                nip.c;
            if (cacheDBType as string == null || aR.h<string>(cacheDBType as string, 'Ή', 'Ϭ') <= 0)
            {
                return rtn;
            }

            if (Ek.p(cacheDBType as string, "MySQL"))
            {
                rtn = nip.j;
            }
            else if (Ek.p(cacheDBType as string, "SQLServer"))
            {
                rtn = nip.t;
            }
            else if (Ek.p(cacheDBType as string, "Oracle"))
            {
                rtn = nip.x;
            }
            else if (Ek.p(cacheDBType as string, "PostgreSQL"))
            {
                rtn = nip.P;
            }
            else if (Ek.p(cacheDBType as string, "Generic"))
            {
                rtn = nip.c;
            }
            else
            {
                throw ProviderMessages.T("ConnectionException",
                    "The value for Cache DB Type was not recognized: [{0}]. Possible values are 'MySQL', 'SQLServer', 'Oracle', and 'Generic'.",
                    new object[] { cacheDBType as string });
            }

            return rtn;
        }

        private static nHE GetSchemaCache(string cacheKey, IConnectionInfo owner)
        {
            // Returns the shared schema cache for a key, creating it under syncRoot on first
            // request. The nHE is bound to the owner that asked first, and later connections with
            // the same key reuse it as is.
            string key = Http2ConnectionState.T<string>(cacheKey, 878, '͉');
            nHE instance;

            lock (syncRoot)
            {
                instance = ddr.e(key);
                if (instance == null)
                {
                    instance = new nHE(owner);

                    ddr.t(key, instance);
                }
            }

            return instance;
        }

        /// <summary>
        /// Returns whether the table name is listed in the configured list
        /// or in the given comma separated list.
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="extraList"></param>
        /// <returns></returns>
        public static bool K(string tableName, string extraList)
        {
            // Builds the list from the FZ option. A non-empty extraList is appended, after a comma
            // when FRC.F reports false for the list and a comma. The list is split on commas, and
            // each name is compared with tableName after both pass through Http2ConnectionState.T.
            // The loop does not stop at a match, and one match is enough for true. For example, if
            // FRC.F is false for an option value A,B and extraList is C, the list becomes A,B,C
            // and table C returns true.
            object list =
                ProcessOptions.A.Q(OptionKey.FZ);

            if (extraList != null && StringEqualsProxy.Q<string, string>(extraList, "", 53, 15) == false)
            {
                if (FRC.F<string, string>((list as string), ",", 993, 987) == false)
                {
                    list = TwoPartConcatProxy.B<string, string>((list as string), ",", 'ʷ', 679);
                }

                list = TwoPartConcatProxy.B<string, string>((list as string), extraList, '¾', 174);
            }

            bool result = false;

            if (list as string != null && StringEqualsProxy.Q<string, string>(list as string, "", 686, 660) == false)
            {
                string[] names =
                    StringTools.lZ((list as string), true, ",") as string[];


                if (names != null)
                {
                    foreach (string name in names)
                    {
                        if (StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(name, 372, 'œ'), Http2ConnectionState.T<string>(tableName, 519, 'Ƞ'), 458, 496))
                        {
                            result = true;
                        }
                    }
                }
            }


            return result;
        }

        /// <summary>
        /// Sets the override that ReplicateQuery reads from settings.j.
        /// </summary>
        public void BM(bool overrideCache)
        {
            settings.j = overrideCache;
        }

        /// <summary>
        /// Returns the cacheschema property when it is a string, and null otherwise. f, C, H and K
        /// pass it along.
        /// </summary>
        public string wn()
	    {
	        object schema;
	        schema = connection.GetConnectionProperty("cacheschema");
	        return (schema as string);
	    }

        #endregion
	}
}
