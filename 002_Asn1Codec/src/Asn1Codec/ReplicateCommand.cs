/*
 * Runs a REPLICATE command that copies rows of a remote table into a local cache table, optionally
 * in time windows keyed on a timestamp column. RunReplicate drives the flow: it resolves the
 * source table, cache table and timestamp column, takes an exclusive replication job, finds the
 * last modified time, creates or refreshes the cache table, may remove deleted rows, then calls
 * ReplicateRows (or ReplicateInChunks for Access OLE DB caches) over consecutive windows built by
 * NextInterval. Cache SQL runs through ExecuteCacheQuery, and each pass records its outcome
 * through UpdateStatus. The static builders produce the SQL text, while Connection, CacheSession
 * and the debug flag set in the constructor are shared by all methods.
 */
using System;
using System.Collections;

using MelmeTro;

using EvdeFen.Sql;

namespace Asn1Codec{
  public partial class ReplicateCommand {
    /// <summary>
    /// Negative year offset used by DeleteRemovedRows to build the earliest date a GETDELETED query
    /// may ask for; a later last-modified time is kept as is, an earlier one is raised to this
    /// floor.
    /// </summary>
    const int DeletedLookbackYears = -28;

    /// <summary>
    /// Remote connection: source of connection properties, column metadata and the log sink for
    /// every message written here.
    /// </summary>
    protected internal ApiServerConnectionBase Connection;
    /// <summary>
    /// Cache-side data access taken from the connection's schema cache; most methods open and close
    /// its connection around their own queries.
    /// </summary>
    protected internal CacheDataAccess CacheSession;
    protected internal SqlParser ReplicateParser;

    /// <summary>
    /// RunReplicate reads this flag: when on, the cache tolerance may skip a run and the
    /// CacheProvider check is bypassed.
    /// </summary>
    execmodel.Debug.AssertState debug;

    /// <summary>
    /// Takes the parsed command and wires the cache session to log through the connection, so
    /// cache-side messages end up in the same log.
    /// </summary>
    internal ReplicateCommand (ApiServerConnectionBase c, SqlParser q) {
      debug = new execmodel.Debug.AssertState ();
      Connection = c;
      ReplicateParser = q;
      CacheSession = Connection.GetSchemaCache ().GetCacheDataAccess ();
      CacheSession.Logger = Connection;
      bool U;

      // Debug starts off; only SetDebugEnabled turns it on afterwards.
      U = false;
      debug.IsEnabled = U;

    }

    /// <summary>
    /// Switches the debug flag used by RunReplicate for the cache tolerance test and the
    /// CacheProvider requirement.
    /// </summary>
    public void SetDebugEnabled (bool l) {

      var foo = this;
      var bar = l;

      foo.debug.IsEnabled = bar;

    }

    /// <summary>
    /// Returns the last modified time of the cache table
    /// </summary>

    public FlexDate Execute () {
      // Resolves the same source table, cache table and timestamp column as RunReplicate, but only
      // to report the last modified time; no rows are copied. If no timestamp column is found the
      // result is null.
      var replicate = ReplicateParser.GetReplicate ();
      SqlTable remotetable = GetSourceTable (replicate as SqlReplicateStatement);
      SqlTable cachetable = GetCacheTable (CacheSession, replicate as SqlReplicateStatement);
      System.String timecolumn = GetTimestampColumn (Connection, remotetable.GetName ());
      var lastmodified = GetLastModified (cachetable, (replicate as SqlReplicateStatement).GetTableName (), timecolumn);

      return lastmodified as FlexDate;
    }

    /// <summary>
    /// Creates a cache statement for the given SQL, sets its cache name when a non-empty name is
    /// passed, marks the schema cache as replicating or not according to b, and runs it with the
    /// optional parameters. The replicating flag is set on the statement context and is not reset
    /// here, so each caller passes the value it needs.
    /// </summary>
    private EvdeFen.Sql.IResultSet ExecuteCacheQuery (System.String sqlparameter, EvdeFen.Sql.QueryParameterCollection collection, System.String sqlstatement, System.Boolean b)
    {
      var o = new CacheStatementFactory ().CreateStatement (Connection, 1, sqlstatement);
      if ((StringUtil.IsNullOrEmpty (sqlparameter) == false) && (o is CacheCommand)) {
        (o as CacheCommand).SetCacheName (sqlparameter);
      }

      (o as BaseDataStatement).GetContext ().GetSchemaCache ().SetReplicating (b);
      // Statements that support caching are switched to cache mode 1 before running.
      if (o is CacheableStatement) {
        (o as CacheableStatement).SetCacheMode (1);
      }

      var y = (o as BaseDataStatement).ExecuteQuery2(collection);
      return (EvdeFen.Sql.IResultSet) y;
    }

    private System.Boolean CacheTableExists (SqlTable sqltable)
    {
      var result = CacheSession.TableExists (sqltable);

      return result;
    }

    /// <summary>
    /// Returns the COUNT of column str in the cache table, or 0 if the query fails. Reading loops
    /// over every row, so with several rows the last one wins.
    /// </summary>
    private System.Int32 CountRows (EvdeFen.Sql.SqlTable t, System.String str)
    {
      System.Int32                 rowcount = 0;
      EvdeFen.Sql.IResultSet         rs = null;
      TextBuilder                  sb = new TextBuilder ();
      long                         start = Clock.CurrentMilliseconds ();
      System.String                SQL;

      try {
        // The cache connection is opened here and closed in finally, so no connection stays open
        // whether or not the query succeeds.
        CacheSession.OpenConnection ();
        SQL = BuildCountQuery (t, str);
        sb.Append (MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<System.String, System.String>("Executed cache query: ", SQL, 820, '\u030D'));
        rs = CacheSession.ExecuteQuery (new EvdeFen.Sql.SQLQuery (EvdeFen.Sql.SqlParser.Parse (SQL), 1), null, 0);

        while (rs.Next ()) {
          // Column 0 of the count result is read and cast to Int32; a value of another type would
          // throw and be logged as an error, leaving the count at 0.
          System.Object temp = rs.GetValue (0, (System.Int32) 11);
          rowcount = (System.Int32) temp;
        }
      } catch (System.Exception e) {

        // On failure the error text is appended to the same builder and logged at level 0, and the
        // method returns the count as it stood, normally 0.
        sb.Append(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<System.String, System.String> ("Error: ", StringUtil.GetMessage (e), 898, 'λ'));

        Connection.LogMessage(ValueHelper2.ConvertToString<System.Object>(sb, 'ŭ', 334), 0);
      } finally {
        // Closing steps each have their own try so a failure in one cannot stop the other or
        // replace the result.
        try {
          CacheSession.CloseConnection ();
        } catch (System.Exception) {
        }
        if (rs != null) {
          try {
            rs.Close();
          } catch (System.Exception) {
          }
        }
      }

      // The timing text is appended and logged at level 1 after the finally block whether or not
      // the query failed, so after an error the builder holds both the error and the success text.
      var end = Clock.CurrentMilliseconds();
      sb.Append(" Success: ");
      sb.Append("(").Append((System.Object)(end - start)).Append(" ms)");

      Connection.LogMessage(sb.ToString (), 1);

      System.Int32 foo = rowcount;
      return foo;
    }

    // Get the last modified time stamp of a cache table.
    private FlexDate GetLastModified (SqlTable t, System.String ti, System.String ln)
    {
      // A "*" column means no timestamp column exists, so there is nothing to read and null is
      // returned before any query runs.
      if (ByteConverter.EqualsOrdinalIgnoreCase(ln, "*")) {
        return null;
      }

      EvdeFen.Sql.IResultSet       rs = null;
      TextBuilder sb = new TextBuilder ();
      long start = Clock.CurrentMilliseconds ();

      // The sync status table is asked first; the cache table itself is scanned with MAX only when
      // no status entry gives a time.
      var p = new SyncStatusTable (CacheSession);
      FlexDate foo = (FlexDate) (p as SyncStatusTable).GetLastModTime (t, ti);
      (p as SyncStatusTable).TestConnection ();

      // Fallback path: SELECT MAX over the timestamp column of the cache table; an empty table
      // yields whatever the MAX row returns, and a failed query leaves foo null.
      if (foo == null) {

        try {
          CacheSession.OpenConnection ();
          System.String query = BuildMaxQuery (t, ln);
          sb.Append(TraceMessages.FormatMessage("Get last modified datetime from '{0}' cache table.", new System.Object[] { t.GetName() }));

          rs = CacheSession.ExecuteQuery (new EvdeFen.Sql.SQLQuery (EvdeFen.Sql.SqlParser.Parse (query), 1), null, 0);

          // Each row overwrites foo, so the last row read is the one returned.
          while (rs.Next ()) {
            foo = (FlexDate) rs.GetValue(0);
          }
        } catch (System.Exception e) {
          // A space separates the trace text already in the builder from the error text that
          // follows.
          if (sb.Length > 0) {
            sb.Append(" ");
          }
          sb.Append(TraceMessages.FormatMessage("Error: {0}", new System.Object[] { StringUtil.GetMessage ((System.Exception) e) }));

          // Query errors are logged at level 5 and swallowed; the caller then sees a null time and
          // treats the table as having no usable last modified value.
          Connection.LogMessage(ValueHelper2.ConvertToString<System.Object>(sb, 'ΰ', 915), 5);
        } finally {
          if (rs != null) {
            try {
              rs.Close();
            } catch (System.Exception) {
            }
          }
          try {
            CacheSession.CloseConnection ();
          } catch (System.Exception) {
          }
        }
      }
      var end = Clock.CurrentMilliseconds ();

      sb.Append(" ").Append(TraceMessages.FormatMessage("Success: ({0} ms).", new System.Object[] { end - start }));

      Connection.LogMessage(ValueHelper2.ConvertToString<System.Object>(sb, '\u0346', 869), 1);

      // The time is moved back by ClockSkewSeconds so the next window starts slightly earlier;
      // with a skew of 30 seconds, 12:00:30 becomes 12:00:00 and rows written during the skew are
      // read again rather than missed.
      if (foo != null) {
        (foo as FlexDate).AddSeconds (0 - CacheSession.GetOptions ().ClockSkewSeconds);
      }
      return foo as FlexDate;
    }

    /// <summary>
    /// Applies the configured minimum function to the timestamp column of the remote table and
    /// returns its single value as a FlexDate. A "*" column, a result with other than one column,
    /// no rows or any error all give null.
    /// </summary>
    private FlexDate GetMinTimestamp (System.String sql, SqlTable table, System.String lc, System.String parameter)
    {
      if (ByteConverter.EqualsOrdinalIgnoreCase(lc, "*")) {
        return null;
      }

      System.String query = BuildMinQuery (table, parameter, lc);

      EvdeFen.Sql.IResultSet rs = null;
      try {
        rs = this.ExecuteCacheQuery (sql, null, query, false);
        if ((rs as EvdeFen.Sql.IResultSet).GetColumnCount () == 1) {
          while (rs.Next ()) {
            // Only the first row is used: the value is turned into a string and parsed, so the
            // function may return any type whose text FlexDate.TryParse accepts.
            return FlexDate.TryParse(ColumnVisitor.ConcatToString<System.Object, System.Object>(rs.GetValue(0), "", 112, 60));
          }
        }
      } catch (System.Exception) {
      } finally {
        if (rs != null) {
          try {
            rs.Close();
          } catch (System.Exception) {
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Removes from the cache table the rows that the remote GETDELETED query reports as deleted
    /// since lm, and returns the affected row count. Nothing is done when there is no last modified
    /// time or when the cache table counts no values in the timestamp column.
    /// </summary>
    private System.Int32 DeleteRemovedRows (System.String sql, SqlTable rt, SqlTable ct, System.String lc, FlexDate lm)
    {
      if (lm == null) {
        return 0;
      }
      if (CountRows (ct, lc) <= 0) {
        return 0;
      }

      // A copy of lm is used so raising the lower bound below does not change the caller's lm.
      var biglm = new FlexDate (lm.ToDateTime());
      // The floor is the value FlexDate.Empty() returns, moved back by DeletedLookbackYears (28
      // years).
      var littlelm = FlexDate.Empty ();

      (littlelm as FlexDate).AddYears (DeletedLookbackYears);

      // Clamp: if lm lies before that floor, the floor is used instead; for example an lm 40 years
      // back is replaced by the 28-year floor, while an lm from last week is kept.
      if ((biglm as FlexDate).CompareTo (littlelm as FlexDate) < 0) {
        biglm = (FlexDate) littlelm;
      }

      var query = BuildGetDeletedQuery (ct, rt, lc, biglm as FlexDate);
      EvdeFen.Sql.IResultSet rs = null;
      System.Int32 deletedrows = 0;

      try {
        rs = this.ExecuteCacheQuery (sql, null, query as System.String, false);

        deletedrows = (rs as EvdeFen.Sql.IResultSet).GetRowsAffected ();
      } catch (System.Exception sqlex) {

        var ex = sqlex;
        // Errors are rethrown unless the ReplicateIgnoreDeletedErrors connection property or the
        // ReplicateIgnoreDeletedEnabled option is true; either one is enough to log a warning and
        // return 0 deleted rows.
        var ignore = StringUtil.ToBoolean (Connection.GetConnectionProperty ("ReplicateIgnoreDeletedErrors"), false) || CacheSession.GetOptions().ReplicateIgnoreDeletedEnabled;
        if (!ignore) {
          throw (System.Exception) ex;
        }

        Connection.LogMessage(TraceMessages.FormatMessage("Warning: ReplicateIgnoreDeletedErrors is set to true, an error occured in GETDELETED but was ignored.", new System.Object[0]), 1);
      } finally {
        if (rs != null) {
          try {
            (rs as EvdeFen.Sql.IResultSet).Close();
          } catch (System.Exception) {
          }
        }
      }

      return deletedrows;
    }

    /// <summary>
    /// Copies rows for caches that limit the number of columns per select: the remote columns are
    /// split into several selects that each repeat every primary key column, and every select runs
    /// through ReplicateRows with the same time window.
    /// </summary>
    private System.Int32 ReplicateInChunks (System.String timestmp, SqlTable rt, SqlTable ct, System.String lcl, FlexDate lml, FlexDate lru, bool ls, bool sv)
    {
      // A schema-only cache statement is run first so the cache table exists with the remote
      // columns before any partial select fills it.
      this.ExecuteCacheQuery (timestmp, null, BuildSchemaQuery (ct, rt), sv);
      // Maximum number of columns one select may carry, key columns included.
      System.Int32 dialectmaxcolumns = 126;

      // a keeps the rows affected by the most recent select; c counts primary key columns.
      System.Int32 a = 0;
      System.Int32 c = 0;

      // Column map keyed by the remote table name as processed by GetPathPart, handed to
      // BuildSelectQuery for CacheSqlModifier.
      var ps = new TypedHashtable<System.String, ColumnInfoCollection> ();
      LookupCollection<EvdeFen.Sql.ColumnInfo> rtcol = ParameterBinder.GetColumns (Connection, rt.GetCatalog (), rt.GetSchema (), rt.GetName ());
      (ps as TypedHashtable<System.String, ColumnInfoCollection>).Put (MelmeTro.includes.infoModal_rst.GetPathPart<System.String>(rt.GetName (), 168, 159), (ColumnInfoCollection) rtcol);

      var pk = new SqlCollection<SqlColumn>();
      var others = new SqlCollection<SqlColumn>();

      for (var i = 0; i < ((ColumnInfoCollection) rtcol).Count (); i++) {
        var j = ((ColumnInfoCollection) rtcol).ColumnAt (i);
        // A column counts as a pseudo-column only when ISPSEUDOCOLUMN is non-empty and compares
        // equal to "true". Non-key columns that meet this test are left out of the
        // selects.
        System.Boolean z = !StringUtil.IsNullOrEmpty ((String) ((ColumnInfo) j).GetExtraInfo ("ISPSEUDOCOLUMN")) && MelmeTro.unauth_rst.StringsEqual<System.String, System.String>(MelmeTro.includes.infoModal_rst.GetPathPart<System.String>((String) ((ColumnInfo)j).GetExtraInfo ("ISPSEUDOCOLUMN"), 620, 603), "true", 571, 582);

        // Key columns go to pk and are counted in c so each batch can leave room for them;
        // pseudo-columns are only dropped when they are not keys.
        if (((ColumnInfo) j).GetIsKey ()) { // primary key column
          pk.Add(new SqlGeneralColumn((j as ColumnInfo).GetColumnName()));
          c++;
        } else if (!z) {
          others.Add(new SqlGeneralColumn(((ColumnInfo)j).GetColumnName ()));
        }
      }

      // Without a key the partial selects could not be joined back row by row, so a table with no
      // key and more than 126 columns is refused.
      if (pk.Size () == 0 && ((ColumnInfoCollection) rtcol).Count () > dialectmaxcolumns) {
        throw new System.Exception ("This table cannot be replicated");
      }

      var sql = new TypedList<SqlQueryStatement>();
      SqlCollection<SqlColumn> buffer = new SqlCollection<SqlColumn>();
      var caseinsensitive = CacheSession.GetConnection ().IsEmbeddedDialect();

      // Non-key columns are batched in groups of 126 minus the key count, and the keys are
      // appended to each batch. With 2 keys and 300 other columns, batches close at i = 124, 248
      // and 300, giving selects of 126, 126 and 54 columns.
      for (var i = 1; i <= others.Size (); i++) {
        buffer.Add ((SqlColumn) others.Get ((i - 1)));

        // The second test closes the last, shorter batch; when there are no non-key columns no
        // select is built and the method returns 0.
        if (i % (dialectmaxcolumns - c) == 0 || i == others.Size ()) {
          buffer.AddAll(pk);

          var query = BuildSelectQuery(ps as TypedHashtable<System.String, ColumnInfoCollection>, rt, buffer, CacheSession.GetConnection ().GetSchemaName(), CacheSession.GetOptions (), caseinsensitive);
          sql.Add(query);

          // The buffer is cleared after each select so the next batch starts empty; keys are added
          // again at its end.
          buffer.Clear();
        }
      }

      TypedEnumerator<SqlQueryStatement> slx = (TypedEnumerator<SqlQueryStatement>) sql.GetTypedEnumerator() ;
      try {
        // Every select uses the same window and an inclusive or exclusive lower bound as passed
        // in; only the count of the last select is returned.
        while (slx.MoveNext ()) {
          var asx = slx.Current;
          a = this.ReplicateRows (timestmp, ct, lcl, lml, lru, ls, true, (asx as EvdeFen.Sql.SqlQueryStatement));
        }
      } finally {
        if (slx != null) {
          ((System.IDisposable) slx).Dispose ();
        }
      }
      return a;
    }

    /// <summary>
    /// Runs one cache statement that fills the cache table rt from the select qs, limited to the
    /// window between lml and lru on column lcl, and returns the rows affected. The select is
    /// cloned so the shared statement passed in keeps no criteria between calls.
    /// </summary>
    private System.Int32 ReplicateRows (System.String timestmp, SqlTable rt, System.String lcl, FlexDate lml, FlexDate lru, System.Boolean ls, System.Boolean sv, SqlQueryStatement qs)
    {
      SqlCacheStatement sf = new SqlCacheStatement (null);
      // The temp table option is copied onto each cache statement built here.
      if (CacheSession.GetOptions ().TempTableEnabled) {
        sf.SetUseTempTable (true);
      }
      sf.SetTable (rt);
      SqlQueryStatement q = (EvdeFen.Sql.SqlSelectStatement) qs.Clone ();

      EvdeFen.Sql.QueryParameterCollection queryParams = null;
      SqlCriteria c1 = null;
      SqlCriteria n1 = null;

      if (lml != null || lru != null) {
        // With convertdatetimetogmt set, clones of the bounds are passed as parameter values
        // instead of the bound objects themselves.
        System.Boolean gmt = Connection.GetConnectionBool ("convertdatetimetogmt", false);

        queryParams = new EvdeFen.Sql.QueryParameterCollection ();

        if (lml != null) {
          // ls selects >= for the first pass after the minimum timestamp was used, so the row
          // holding that minimum is included; otherwise > keeps rows equal to the previous upper
          // bound from being read twice.
          if (ls) {
            c1 = new SqlCriteria ((SqlExpression)(new SqlGeneralColumn (lcl)), EvdeFen.Sql.ComparisonType.BIGGER_EQUAL, (SqlExpression)(new SqlValueExpression ("@p1")));
          } else {
            c1 = new SqlCriteria ((SqlExpression)(new SqlGeneralColumn (lcl)), EvdeFen.Sql.ComparisonType.BIGGER, (SqlExpression)(new SqlValueExpression ("@p1")));
          }
          // Parameter type 6 is used for both date bounds.
          queryParams.Add (new EvdeFen.Sql.QueryParameter ("@p1", (System.Int32) 6, (System.Object) (gmt ? lml.Clone () : lml)));
        }

        // An upper bound is added only when a lower bound exists too; with lml null the query runs
        // without criteria.
        if (lml != null && lru != null) {
          if (lru != null) {
            var pn = "@p2";
            if (lml == null) {
              pn = "@p1";
            }

            n1 = new SqlCriteria ((SqlExpression)(new SqlGeneralColumn (lcl)), EvdeFen.Sql.ComparisonType.SMALLER_EQUAL, (SqlExpression)(new SqlValueExpression (pn)));
            queryParams.Add (new EvdeFen.Sql.QueryParameter(pn, (System.Int32) 6, (System.Object) (gmt ? lru.Clone () : lru)));
          }
        }
      }

      // Both bounds give col > @p1 AND col <= @p2; for a window from 10:00 to 11:00 a row stamped
      // 11:00 is read now and skipped by the next window, which starts at 11:00 exclusive.
      if (c1 != null && n1 != null) {
        (q as EvdeFen.Sql.SqlSelectStatement).SetCriteria (new SqlCondition (c1, SqlLogicalOperator.And, n1));
      } else if (c1 != null) {
        (q as EvdeFen.Sql.SqlSelectStatement).SetCriteria (c1);
      } else if (n1 != null) {
        (q as EvdeFen.Sql.SqlSelectStatement).SetCriteria (n1);
      }

      sf.SetCacheStatement((SqlSelectStatement) q);
      var builder = EvdeFen.Sql.SqlBuilder.CreateBuilder ();

      (builder as EvdeFen.Sql.SqlBuilder).SetStatement ((EvdeFen.Sql.SqlCacheStatement)sf);

      // The query runs with the caller's replicating flag, and the result set is closed in finally
      // even when reading the count throws.
      var rs = this.ExecuteCacheQuery (timestmp, queryParams, (builder as EvdeFen.Sql.SqlBuilder).Build (), sv);
      try {
        int x = (rs as EvdeFen.Sql.IResultSet).GetRowsAffected ();

        return (x);
      } finally {
        rs.Close ();
      }
    }

    /// <summary>
    /// Builds and runs a schema-only cache statement that creates or adjusts the cache table to
    /// match the select, before any rows are copied.
    /// </summary>
    private void CreateCacheTable (System.String timestmp, SqlReplicateStatement replicate, SqlTable ct, SqlQueryStatement query, System.String lc)
    {

      SqlCacheStatement cc = new SqlCacheStatement (null);
      // The schema is kept unless alter schema is asked for (by the statement or by
      // AlterSchemaEnabled) and keep schema is not; keep schema wins when both are set.
      bool is_keep_schema = replicate != null && replicate.IsKeepSchema();
      bool is_alter_schema = replicate != null && replicate.IsAlterSchema() || CacheSession.GetOptions ().AlterSchemaEnabled;
      if (is_keep_schema || !is_alter_schema) {
        cc.SetKeepSchema(true);
      } else {
        (cc as EvdeFen.Sql.SqlCacheStatement).SetAlterSchema (true);
      }
      cc.SetSchemaOnly(true);
      if (CacheSession.GetOptions ().DropExistingEnabled) {
        (cc as EvdeFen.Sql.SqlCacheStatement).SetDropExisting (true);
      }
      // Without a timestamp column (null or "*") every run is a full copy, so the table is
      // truncated; WithTruncateEnabled forces the same.
      if (CacheSession.GetOptions ().WithTruncateEnabled || lc == null || MelmeTro.unauth_rst.StringsEqual<System.String, System.String>(lc, "*", 317, 320)) {
        cc.SetTruncate (true);
      }
      (cc as EvdeFen.Sql.SqlCacheStatement).SetTable (ct);
      cc.SetCacheStatement(query);
      var builder = EvdeFen.Sql.SqlBuilder.CreateBuilder ();
      builder.SetStatement ((EvdeFen.Sql.SqlCacheStatement) cc);

      this.ExecuteCacheQuery (timestmp, null, (builder as EvdeFen.Sql.SqlBuilder).Build(), false);
    }

    public ResultSetBase RunReplicate (System.String timestmp)
    {
      // Taken once at the start; it serves as the current time stamp written to the status table
      // and as the start of the run duration.
      FlexDate biglm = FlexDate.Empty (); // start of the replication
      FlexDate littlelm = null; // last replicated modification time
      // Tolerance in seconds: clock skew plus the CacheTolerance property, which defaults to 600.
      int cachetolerance = CacheSession.GetOptions().ClockSkewSeconds + Connection.GetConnectionInt("CacheTolerance", (System.Int32)600);

      // The tolerance stays non-zero only when debug is enabled and the cache config has neither
      // DropExisting nor WithTruncate on; in every other case it is 0 and no run is skipped.
      if (!(debug.IsEnabled && (Connection.GetSchemaCache().GetCacheConfig().DropExistingEnabled == false && Connection.GetSchemaCache().GetCacheConfig().WithTruncateEnabled == false))) {
        cachetolerance = 0;
      }

      System.Object cacheprovider = Connection.GetConnectionProperty ("cacheprovider");
      System.Object cachelocation = Connection.GetConnectionProperty ("cachelocation");
      // The command is refused only when debug is off, cacheprovider is not a non-empty string,
      // and cachelocation is a non-empty string.
      bool k = debug.IsEnabled || (cacheprovider is System.String && !MelmeTro.unauth_rst.StringsEqual<System.String, System.String>((System.String) cacheprovider, "", 520, 629)) || !(cachelocation is System.String) || MelmeTro.unauth_rst.StringsEqual<System.String, System.String>((System.String) cachelocation, "", 494, 403);
      if (!k) {
        throw ErrorFactory2.Create ("Replicate", "The CacheProvider property is required for REPLICATE commands.", new System.Object [0]);
      }
      // This value is added as hours by NextInterval to size each replication window; 0 or less
      // gives a single unbounded pass.
      int interval = CacheSession.GetOptions ().ComputeReplicateMinutes ();

      var minfunction = AppConfig.ConfigReader.GetConfigAsString(EvdeFen.Sql.DbOptions.ReplicationMinFunction, (System.String) null);
      var replicatestatement = ReplicateParser.GetReplicate ();
      SqlTable remotetable = GetSourceTable (replicatestatement as SqlReplicateStatement);
      SqlTable cachetable = GetCacheTable (CacheSession, replicatestatement as SqlReplicateStatement);
      System.String remotetablename = (replicatestatement as SqlReplicateStatement).GetTableName ();

      System.String timecolumn = GetTimestampColumn (Connection, remotetable.GetName ());

      SqlCollection<SqlColumn> excludedColumns = (SqlCollection<SqlColumn>) (replicatestatement as SqlReplicateStatement).GetExcludedColumns ();
      var s = new TypedHashtable<System.String, ColumnInfoCollection>();
      var remotecolumns = ParameterBinder.GetColumns (Connection, (remotetable as SqlTable).GetCatalog (), (remotetable as SqlTable).GetSchema (), (remotetable as SqlTable).GetName ());
      (s as TypedHashtable<System.String, ColumnInfoCollection>).Put(MelmeTro.includes.infoModal_rst.GetPathPart<System.String>((remotetable as SqlTable).GetName (), 40, 31), (ColumnInfoCollection) remotecolumns);

      // Chosen columns: those named by the cache statement minus the excluded ones, or all remote
      // columns when none are named or * is used; a key column must be among them.
      SqlCollection<SqlColumn> sqlcollection = GetReplicateColumns ((ColumnInfoCollection) remotecolumns, (replicatestatement as SqlReplicateStatement).GetCacheStatement (), (SqlCollection<SqlColumn>) excludedColumns);

      bool caseinsensitive = CacheSession.GetConnection ().IsEmbeddedDialect();

      SqlQueryStatement sqlstatement = BuildSelectQuery (s as TypedHashtable<System.String, ColumnInfoCollection>, (SqlTable) remotetable, sqlcollection, CacheSession.GetConnection().GetSchemaName(), CacheSession.GetOptions(), caseinsensitive);

      var cachetablename = ExclusiveReplicationJob.BuildCacheTableName (Connection, cachetable.GetCatalog (), cachetable.GetSchema (), cachetable.GetAlias ());
      // The exclusive job serialises replication of the same cache table; it is reset in finally
      // on every exit path.
      ReplicationJob job = ReplicationJobFactory.CreateJob (cachetablename, LockMode.Exclusive) as ReplicationJob;
      TableReplicator cw = new TableReplicator (CacheSession.GetConnection (), cachetable);

      try {
        // Wait limit for the job lock, from ReplicateWaitTime, default 1200000.
        System.Int32 statementTimeStampLock = StringUtil.ToInt32(Connection.GetConnectionProperty("ReplicateWaitTime"), 1200000);
        job.Execute(statementTimeStampLock);

        // retrieve last modified date
        FlexDate lm = GetLastModified(cachetable, remotetablename, timecolumn);
        // Skip test: when a last modified time exists and is closer to the current time than the
        // tolerance, nothing is copied and an empty result with 0 rows is returned.
        if (lm  is FlexDate && cachetolerance > 0 && (FlexDate.Empty().DiffInterval(lm as FlexDate, 3) < cachetolerance)) {
          Connection.LogMessage(StringFormatter.FormatMessage<System.String, System.String, System.String>("LastModifiedTime, '", ValueHelper2.ConvertToString<System.Object>(lm as FlexDate, 'à', 195), "' is within Cache Tolerance. Skipping Replicate command.", 'Ų', 350), 2);
          return new EmptyResultSet((TypedList<MelmeTro.MIRORELItem>)null, 0) as ResultSetBase;
        }
        Connection.LogMessage(TraceMessages.FormatMessage("Executed query: [{0}].", new System.Object[1] { ReplicateParser.GetOriginal() }), 2);

        FlexDate littlelmpass = null;
        // True when the cache table already exists; later it is set false when the table is
        // dropped or truncated, which forces a full load.
        System.Boolean firstone = CacheTableExists (cachetable);
        System.Boolean iip = IgnoreIntervals (firstone, remotetable as SqlTable);

        System.Int32 deletedrows = 0;
        System.Boolean usedfirstone = false;
        // retrieve data

        cw.Replicate();

        // With DropExisting or WithTruncate on an existing table, the status entry is removed and
        // the table treated as new, so the old last modified time is not reused.
        if ((Connection.GetSchemaCache().GetCacheConfig().DropExistingEnabled || Connection.GetSchemaCache().GetCacheConfig().WithTruncateEnabled) && firstone) {
          ClearStatus (CacheSession, cachetable);
          cw.Restore();

          firstone = false;
        }

        this.CreateCacheTable (timestmp, (replicatestatement as SqlReplicateStatement), (SqlTable) cachetable, (SqlQueryStatement) sqlstatement, timecolumn);

        // Window logic applies only when a timestamp column was found; otherwise lm stays as read
        // and littlelmpass stays null, giving one unbounded pass.
        if (!ByteConverter.EqualsOrdinalIgnoreCase(timecolumn, "*")) {
          // A new or reset cache table starts from scratch, so the last modified time is dropped.
          if (!firstone) {
            lm = null;
          }

          // Without a start time the ReplicateStartDate option supplies one; text that cannot be
          // parsed stops the run with a ReplicationException.
          if (!iip && lm  == null) {
            System.String reptimechkinit = CacheSession.GetOptions().ReplicateStartDateValue;
            if (!StringUtil.IsNullOrEmpty(reptimechkinit)) {
              try {
                lm = FlexDate.TryParse(reptimechkinit);
              } catch(System.Exception){
                throw ErrorFactory2.Create ("ReplicationException", "Failed to parse ReplicateStartDate.", new System.Object[0]);
              }
            }
          }

          // Still without a start time and with a minimum function configured, the earliest remote
          // timestamp is used, and usedfirstone makes the first pass inclusive of it.
          if (!iip && !(lm  is FlexDate) && !StringUtil.IsNullOrEmpty(minfunction)) {
            lm = (FlexDate) GetMinTimestamp (timestmp, (SqlTable) remotetable, timecolumn, minfunction);
            usedfirstone = true;
          }
          // First upper bound, one interval after the start; null means the first pass has no
          // upper limit.
          littlelmpass = NextInterval ((FlexDate) lm, interval);

          // Deleted rows are checked only for a cache table that existed before this run and when
          // SupportsDeleted allows it.
          if (this.SupportsDeleted (Connection, (EvdeFen.Sql.SqlStatement) (replicatestatement as SqlReplicateStatement), (EvdeFen.Sql.SqlTable) remotetable) && firstone) {
            deletedrows = DeleteRemovedRows (timestmp, (SqlTable) remotetable, (SqlTable) cachetable, timecolumn, (FlexDate) lm);
          }
        }
        System.Int32 affectedrows = 0;
        System.Int32 insertedrows = 0;

        // The result cache flag for this name is raised for the whole run and cleared in finally
        // when the name is not null.
        if (!StringUtil.IsNullOrEmpty (timestmp)) {
          ResultCacheManager.SetFlag (timestmp, true);
        }

        // Window loop: each pass copies rows in (lm, littlelmpass], records success in the status
        // table, then moves both bounds forward by one interval. With a 24-hour interval starting
        // Jan 1, passes cover Jan 1 to 2, Jan 2 to 3 and so on, until NextInterval returns null
        // and the final pass has no upper bound.
        while (true) {
          if ((FlexDate) lm != null) {
            // littlelm holds a copy of the start of the current pass so the error handler can
            // record where replication got to.
            littlelm = new FlexDate (((FlexDate) lm).ToDateTime ());
          }
          if (CacheSession.GetConnection ().GetDialect () is AccessOleDbDialect) {
            affectedrows = ReplicateInChunks (timestmp, remotetable as SqlTable, cachetable as SqlTable, timecolumn, (FlexDate) lm, (FlexDate) littlelmpass, usedfirstone, true);
          } else {
            affectedrows = this.ReplicateRows (timestmp, cachetable as SqlTable, timecolumn, (FlexDate) lm, littlelmpass as FlexDate, usedfirstone, true, sqlstatement as SqlQueryStatement);
          }
          // Only the first pass may use an inclusive lower bound.
          if (usedfirstone)  {
            usedfirstone = false;
          }
          // A negative count ends the loop without updating the status.
          if (affectedrows <= -1) {
            break;
          }

          insertedrows += affectedrows;
          // The status records the upper bound reached, or the run start time when the pass was
          // unbounded, together with the running total of rows.
          UpdateStatus (CacheSession, "", cachetable as SqlTable, littlelmpass == null ? biglm : (FlexDate) littlelmpass, biglm, insertedrows);

          if (littlelmpass as FlexDate == null) {
            break;
          }

          // The next pass starts where this one ended.
          lm = new FlexDate (((FlexDate) littlelmpass).ToDateTime ());

          if (affectedrows == 0) {
            littlelmpass = this.NextInterval ((FlexDate) littlelmpass, interval);
          } else {
            littlelmpass = this.NextInterval ((FlexDate) lm, interval);
          }
        }

        // log the result
        var end = FlexDate.Empty ();

        var debug3 = new TextBuilder();
        TextBuilder sb = debug3 as TextBuilder;
        var b = "Executed query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).";
        var c = new System.Object[4];

        c[0] = ReplicateParser.GetOriginal();
        c[1] = deletedrows;
        c[2] = insertedrows;
        // Elapsed time between the run start and now, in milliseconds.
        c[3] = StringUtil.DateDiff(end.ToDateTime (), biglm.ToDateTime (), "millisecond");

        sb.Append(TraceMessages.FormatMessage(b, c));

        Connection.LogMessage(ValueHelper2.ConvertToString<System.Object>(sb, 'ğ', 316), 1);

        // A backup is taken only after a successful run; the error path and the skip path do not
        // reach it.
        cw.CreateBackup ();

        return new EmptyResultSet ((TypedList<MelmeTro.MIRORELItem>)null, insertedrows);

      } catch (ReplicationBusyException) {
      } catch (System.Exception ex) {
        // Without an open config override the failure is recorded with no time; otherwise one
        // interval past the last pass start is recorded, or that start itself when NextInterval
        // gives null.
        if (Connection.GetSchemaCache().CacheAccess.ConfigOverride == null || Connection.GetSchemaCache ().CacheAccess.ConfigOverride.IsCommitted || Connection.GetSchemaCache ().CacheAccess.ConfigOverride.IsRolledBack) {
          littlelm = null;
        } else {
          FlexDate next = this.NextInterval(littlelm as FlexDate, interval);
          littlelm = next is FlexDate ? next : littlelm;
        }
        cw.Replicate();

        // Failures are recorded with status E and a row count of -1 before the override is closed
        // and the exception rethrown.
        UpdateStatus(CacheSession, StringUtil.GetMessage ((Exception) (ex)), (SqlTable) cachetable, (FlexDate) littlelm, biglm, -1);

        if (Connection.GetSchemaCache ().CacheAccess.ConfigOverride != null) {
          Connection.GetSchemaCache ().CacheAccess.ConfigOverride.Close ();
          Connection.GetSchemaCache ().CacheAccess.ConfigOverride = null;
        }

        throw;
      } finally {
        job.Reset ();

        if (timestmp != null) {
          ResultCacheManager.SetFlag (timestmp, false);
        }
      }

      return new EmptyResultSet ((TypedList<MelmeTro.MIRORELItem>)null, 0);
    }

    // Clears the replicate log entry of a table.
    private void ClearStatus (CacheDataAccess cs, SqlTable t)
    {
      // Removes the status entry of the table so the next GetLastModified falls back to the cache
      // table.
      SyncStatusTable s = new SyncStatusTable (cs);
      s.DeleteStatus (t);
      s.TestConnection ();
    }

    // Updates the Replicate log.
    private void UpdateStatus (CacheDataAccess cs, System.String exceptionmessage, SqlTable t, FlexDate lm, FlexDate cu, System.Int32 rowcount)
    {
      // Writes one status entry: S with the row count when no message is given, E with the message
      // otherwise.
      var s = new SyncStatusTable (cs);
      System.String status = "";
      System.String msg = "";
      if (StringUtil.IsNullOrEmpty (exceptionmessage)) {
        status = "S";
        msg = ColumnVisitor.ConcatToString<System.Object, System.Object>("Records affected: ", (System.Object) rowcount, 987, 919);
      } else {
        status = "E";
        msg = exceptionmessage;
      }

      s.SaveStatus (t, lm, cu, status, msg);
      s.TestConnection ();
    }

    /// <summary>
    /// Returns lastmodified plus cachetl hours, but only if that time is still before
    /// FlexDate.Empty(); for 08:00 plus 2 it gives 10:00 when that is earlier, and otherwise null,
    /// which marks the last, open-ended window. A non-positive interval or a null start also gives
    /// null.
    /// </summary>
    FlexDate NextInterval (FlexDate lastmodified, System.Int32 cachetl)
    {
      if (cachetl > 0 && lastmodified != null) {
        var temp = new FlexDate (lastmodified.ToDateTime());
        (temp as FlexDate).AddHours (cachetl);
        if ((temp as FlexDate).CompareTo (FlexDate.Empty ()) < 0) {
          return temp as FlexDate;
        }
      }
      return null;
    }

    // Returns a string array of timestamp columns for a specific table
    static private System.String[] GetConfiguredColumns(System.String fake, System.String table_config)
    {
      // Empty config gives null; a config without a matching table gives an empty array, so
      // callers can tell the two apart.
      if (StringUtil.IsNullOrEmpty(table_config)) {
        return null;
      }

      var array = ByteConverter.SplitOnSeparator(table_config, ";");
      for (var i = 0; i < array.Length; i++)
      {
        var variable3 = array[i];

        // Each entry is read as name=value by index, so every entry must contain "=" or index 1 is
        // out of range.
        var variable7 = ByteConverter.SplitOnSeparator(variable3, "=")[0];

        var variable8 = ByteConverter.SplitOnSeparator(variable3, "=")[1];
        bool variable9 = MelmeTro.unauth_rst.StringsEqual<System.String, System.String>(MelmeTro.includes.infoModal_rst.GetPathPart<System.String>((System.String) variable7, 232, 223), MelmeTro.includes.infoModal_rst.GetPathPart<System.String>(fake, 282, 301), 343, 298);
        if (variable9){
          return ByteConverter.SplitOnSeparator(variable8, ",");
        }
      }

      return new string[0];
    }

    /// <summary>
    /// Returns the first candidate in fk that exists among the table's columns, or "*" when fk is
    /// null or none match; "*" is what the other methods treat as no timestamp column.
    /// </summary>
    static string FindTimestampColumn (ColumnInfoCollection rtc, System.String[] fk)
    {
      System.String timecolumn = "*";

      if (fk != null) {
        var variable10 = fk;

        for (var i = 0; i < variable10.Length; i++)
        {
          var j = variable10[i];
          if (rtc.ContainsKey ((String) j)) {
            timecolumn = (String) j;
          }

          if(!MelmeTro.unauth_rst.StringsEqual<System.String, System.String>(timecolumn, "*", 981, 936)){
            break;
          }
        }
      }

      return timecolumn;
    }

    // Returns the timestamp column of a table, or *, if none is found
    static System.String GetTimestampColumn (ApiServerConnectionBase c, System.String ct)
    {
      // Candidates from the connection property come first, split on ','; the configured defaults
      // are joined and parsed with ';' and appended after them.
      var configtimestmpcolumns = StringUtil.ToText(c.GetConnectionProperty("ReplicateTimeCheckColumns"), "");

      var configdefaulttimestmpcolumns = StringUtil.Join(";", AppConfig.ConfigReader.GetConfigAsStringArray(EvdeFen.Sql.DbOptions.DefaultTimeStampColumns, new System.String[] { "" }));

      TypedStack<System.String> list = ParseTimestampColumns(configtimestmpcolumns as System.String, ct, ',');
      var b = ParseTimestampColumns(configdefaulttimestmpcolumns as System.String, ct, ';');
      (list as TypedStack<System.String>).AppendCollection((TypedStack<System.String>) b);

      var si = c.FindColumns(null, null, ct);
      var tff = FindTimestampColumn ((ColumnInfoCollection) si, (System.String[])(object) CompileOptions.ToTypedArray<System.Type, System.Collections.ArrayList>(list, typeof (System.String), 508, 'Ɓ'));

      return tff as System.String;
    }

    /// <summary>
    /// Parses name and name=value entries: an entry whose Value is null adds its Key as a candidate
    /// for any table, and an entry whose Key matches tablename ignoring case adds its Value, split
    /// on commas. For table Orders, an entry Orders=UpdatedAt,ChangedAt adds both names, while an
    /// entry for another table adds nothing.
    /// </summary>
    static TypedStack<System.String> ParseTimestampColumns (System.String config, System.String tablename, char splitter)
    {
      var table_timestmps = new TypedStack<System.String>();
      // Strict syntax and the caller's separator decide how entries are cut before the key and
      // value checks below.
      var b = new ConnectionStringParser (config as System.String);
      (b as ConnectionStringParser).SetStrictSyntax (true);
      (b as ConnectionStringParser).SetSeparator (splitter);

      var bc = (b as ConnectionStringParser).NextEntry();
      while (bc is ConnectionStringEntry) {

        if (((ConnectionStringEntry)bc).Value == null) {
          EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, System.Object>(table_timestmps, (bc as ConnectionStringEntry).Key, 26, '\f');
        } else if (StringUtil.EqualsIgnoreCase (tablename, ((ConnectionStringEntry)bc).Key)) {
          if (DsaSubjectKey.ContainsText<System.String, System.String>((bc as ConnectionStringEntry).Value, ",", 13, 106)) {
            var timestmp = StringUtil.Split(((ConnectionStringEntry)bc).Value, (System.Boolean) true, ",");
            if (timestmp is System.String[]) {
              var array = timestmp as System.String[];
              for (var i = 0; i < array.Length; i++)
              {
                var qr = array[i];
                EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, System.Object>(table_timestmps, qr, 184, '®');
              }
            }
          } else {
            EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, System.Object>(table_timestmps, ((ConnectionStringEntry)bc).Value, 729, 'ˏ');
          }
        }

        bc = (b as ConnectionStringParser).NextEntry();
      }
      return table_timestmps;
    }

    /// <summary>
    /// Returns true only for a cache table that already exists and whose remote name, processed by
    /// GetPathPart, matches an entry of the IgnoreIntervalsOnInitialReplicate setting; a match
    /// skips the start date and minimum function lookup in RunReplicate.
    /// </summary>
    System.Boolean IgnoreIntervals (System.Boolean firstone, SqlTable remote) {
      if (!firstone) {
        return false;
      }

      System.String rttn = MelmeTro.includes.infoModal_rst.GetPathPart<System.String>(remote.GetName (), 752, 711);
      System.Boolean ignoreintervals = false;
      System.Object a = AppConfig.ConfigReader.GetConfigAsStringArray (EvdeFen.Sql.DbOptions.IgnoreIntervalsOnInitialReplicate);
      if (a as System.String[] != null) {

        var b = a as System.String[];
        for (var i = 0; i < b.Length; i++)
        {
          var foo = b[i];
          if ((MelmeTro.unauth_rst.StringsEqual<System.String, System.String>(MelmeTro.includes.infoModal_rst.GetPathPart<System.String>((System.String) foo, 220, 235), rttn, 276, 361))) {
            ignoreintervals = true;
          }
        }
      }
      return ignoreintervals;
    }

    /// <summary>
    /// Deleted rows are handled only when ReplicationSupportDeleted is on and neither the statement
    /// nor the options skip them. The table's SupportGetDeleted extra info then decides when it is
    /// non-empty; without it the answer is true.
    /// </summary>
    System.Boolean SupportsDeleted (ApiServerConnectionBase connectionprovider, SqlStatement statement, SqlTable t)
    {
      System.Boolean skipux = (statement as EvdeFen.Sql.SqlCacheStatement).IsSkipDeleted() || CacheSession.GetOptions().SkipDeletedEnabled;

      bool enabled = AppConfig.ConfigReader.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.ReplicationSupportDeleted, false);

      if (enabled && !skipux) {
        var getDeleted = (EvdeFen.Sql.TableInfo) ParameterBinder.GetTableInfo(connectionprovider, t.GetCatalog(), t.GetSchema(), t.GetName(), true, false);
        if (getDeleted != null && !StringUtil.IsNullOrEmpty((System.String) getDeleted.GetExtraInfo("SupportGetDeleted"))) {
          return StringUtil.ToBoolean (getDeleted.GetExtraInfo("SupportGetDeleted"), false);
        }
        return true;
      }

      return false;
    }

    /// <summary>
    /// Case-insensitive linear search for a column name in the collection.
    /// </summary>
    static System.Boolean ContainsColumn (EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> sceve, System.String clmn)
    {
      for (var i = 0; i < sceve.Size (); i++) {
        if (StringUtil.EqualsIgnoreCase (clmn, sceve.Get(i).GetColumnName ())) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// The source table is the one in the cache statement when there is one, otherwise the table of
    /// the replicate statement itself.
    /// </summary>
    static EvdeFen.Sql.SqlTable GetSourceTable (EvdeFen.Sql.SqlReplicateStatement sr) {
      EvdeFen.Sql.ISqlElement variable29;
      if (sr.GetCacheStatement () != null) {
        variable29 = sr.GetCacheStatement ().GetTable ();
      } else {
        variable29 = sr.GetTable ();
      }
      return variable29 as SqlTable;
    }

    /// <summary>
    /// The cache table name is the replicate table name fitted to ColumnNameMaxLength. With a cache
    /// statement the source catalog and schema are kept; otherwise the cache connection's schema is
    /// used and the fitted name is passed twice.
    /// </summary>
    static EvdeFen.Sql.SqlTable GetCacheTable (CacheDataAccess lrf, EvdeFen.Sql.SqlReplicateStatement replicate)
    {
      System.Collections.Generic.IEnumerable<System.Char> rtn = FitToColumnLength (lrf.GetConnection(), lrf.GetOptions().ColumnNameMaxLength, replicate.GetTableName (), "");
      System.Object ctbl;
      if (replicate.GetCacheStatement () != null) {
        ctbl = new SqlTable (replicate.GetTable ().GetCatalog (), replicate.GetTable ().GetSchema (), rtn as System.String);
      } else {
        ctbl = new SqlTable (null, lrf.GetConnection ().GetSchemaName (), rtn as System.String, rtn as System.String, null, null, null, null);
      }
      return ctbl as SqlTable;
    }

    static System.String BuildMaxQuery (SqlTable remote, System.String colname)
    {
      // Builds the text of a MAX over colname with alias "Max"; GetLastModified runs it against
      // the cache table.
      var qb = SqlBuilder.CreateBuilder ();
      (qb as SqlBuilder).SetStatement (new SqlSelectStatement (null));

      // SELECT MAX(lastmodified) FROM example
      SqlCollection<SqlColumn> cols = new SqlCollection<SqlColumn> ();
      SqlCollection<SqlExpression> maxparams = new SqlCollection<SqlExpression> ();
      (maxparams as SqlCollection<SqlExpression>).Add (new SqlGeneralColumn (colname));
      (cols as SqlCollection<SqlColumn>).Add (new SqlFormulaColumn ("MAX", "Max", maxparams, null));

      (qb as EvdeFen.Sql.SqlBuilder).SetColumns (cols);
      (qb as EvdeFen.Sql.SqlBuilder).SetTable (remote);

      System.IComparable<System.String> s = ((EvdeFen.Sql.SqlBuilder) qb).Build ();
      return s as System.String;
    }

    /// <summary>
    /// Same shape as BuildMaxQuery, but applies the configured function name to lc with alias
    /// "Min".
    /// </summary>
    static System.String BuildMinQuery (EvdeFen.Sql.SqlTable tbl, System.String function, System.String lc)
    {
      var qbs = EvdeFen.Sql.SqlBuilder.CreateBuilder ();
      ((EvdeFen.Sql.SqlBuilder)qbs).SetStatement (new SqlSelectStatement (null));

      var cols = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> ();
      ((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>) cols).Add (new SqlFormulaColumn (function, "Min", new SqlCollection<SqlExpression>() { new SqlGeneralColumn (lc) }, null));

      ((EvdeFen.Sql.SqlBuilder)qbs).SetColumns (cols as EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>);
      (qbs as EvdeFen.Sql.SqlBuilder).SetTable (tbl);

      System.IComparable<System.String> s = (qbs as EvdeFen.Sql.SqlBuilder).Build ();
      return s as System.String;
    }

    /// <summary>
    /// Builds a COUNT over colname with alias "Count", used by CountRows.
    /// </summary>
    static System.String BuildCountQuery (EvdeFen.Sql.SqlTable tbl, System.String colname)
    {
      var qb = EvdeFen.Sql.SqlBuilder.CreateBuilder ();
      ((EvdeFen.Sql.SqlBuilder)qb).SetStatement (new SqlSelectStatement (null));

      SqlCollection<SqlColumn> st = new SqlCollection<SqlColumn> ();
      SqlCollection<SqlExpression> param = new SqlCollection<SqlExpression> ();
      (param as SqlCollection<SqlExpression>).Add (new SqlGeneralColumn (colname));
      (st as SqlCollection<SqlColumn>).Add (new SqlFormulaColumn ("COUNT", "Count", param, null));

      ((EvdeFen.Sql.SqlBuilder)qb).SetColumns (st);
      ((EvdeFen.Sql.SqlBuilder)qb).SetTable (tbl);

      System.IComparable<System.String> s = ((EvdeFen.Sql.SqlBuilder)qb).Build ();
      return s as System.String;
    }

    /// <summary>
    /// Builds a cache statement that applies a GETDELETED query on the remote table to the cache
    /// table, with criteria lcl &gt;= the given time written as a DATETIME literal rather than a
    /// parameter.
    /// </summary>
    static System.String BuildGetDeletedQuery (EvdeFen.Sql.SqlTable cachetable, SqlTable remotetable, System.String lcl, FlexDate lvgtlm)
    {
      SqlGetDeletedStatement ssd = new SqlGetDeletedStatement (null);
      ssd.SetTable (remotetable);
      System.Object criteria = new SqlCriteria ((SqlExpression)(new SqlGeneralColumn (lcl as System.String)), EvdeFen.Sql.ComparisonType.BIGGER_EQUAL, (SqlExpression)(new SqlValueExpression (new SqlValue (SqlValueType.DATETIME, ValueHelper2.ConvertToString<System.Object>(lvgtlm, 'œ', 368)))));

      ssd.SetCriteria (criteria as SqlCriteria);

      var replicateGetDeletedQuery = SqlBuilder.CreateBuilder ();
      SqlCacheStatement cs = new SqlCacheStatement (null);
      (cs as SqlCacheStatement).SetTable (cachetable);
      (cs as SqlCacheStatement).SetCacheStatement (ssd as SqlGetDeletedStatement);

      (replicateGetDeletedQuery as SqlBuilder).SetStatement ((EvdeFen.Sql.SqlCacheStatement) cs );
      var x = ((EvdeFen.Sql.SqlBuilder)replicateGetDeletedQuery).Build ();
      return x as System.String;
    }

    /// <summary>
    /// Builds a schema-only cache statement from SELECT * on the remote table, so the cache table
    /// gets every remote column without copying rows.
    /// </summary>
    static System.String BuildSchemaQuery (EvdeFen.Sql.SqlTable cacheTable, SqlTable remoteTable)
    {
      var s = new SqlSelectStatement (null);
      var b = new SqlCollection<SqlColumn> ();
      (b as EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>).Add (new SqlWildcardColumn ());

      ((SqlSelectStatement)s).SetTable (remoteTable);
      ((SqlSelectStatement)s).SetColumns (b as EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>);

      var qbs = SqlBuilder.CreateBuilder ();

      SqlCacheStatement q = new SqlCacheStatement (null);
      (q as EvdeFen.Sql.SqlCacheStatement).SetTable (cacheTable);
      q.SetSchemaOnly(true);

      q.SetCacheStatement(s as EvdeFen.Sql.SqlSelectStatement);
      (qbs as EvdeFen.Sql.SqlBuilder).SetStatement ((EvdeFen.Sql.SqlCacheStatement) q);
      System.Collections.IEnumerable x = ((EvdeFen.Sql.SqlBuilder)qbs).Build ();
      return x as System.String;
    }

    /// <summary>
    /// Builds a select of the chosen columns, turns it into text and parses it again so
    /// CacheSqlModifier can rewrite the parsed statement with the column map, cache schema name,
    /// options and case setting; the rewritten select is returned.
    /// </summary>
    static EvdeFen.Sql.SqlQueryStatement BuildSelectQuery (TypedHashtable<System.String, ColumnInfoCollection> rtcol, EvdeFen.Sql.SqlTable rt, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> sc, System.String dfsn, CacheConfig dr, System.Boolean caseinsensitive)
    {
      var qb = EvdeFen.Sql.SqlBuilder.CreateBuilder ();
      (qb as EvdeFen.Sql.SqlBuilder).SetStatement(new SqlSelectStatement (null));
      (qb as EvdeFen.Sql.SqlBuilder).SetColumns(sc);
      (qb as EvdeFen.Sql.SqlBuilder).SetTable(rt);

      var query = EvdeFen.Sql.SqlParser.Parse (qb.Build ());

      var q = new CacheSqlModifier (rtcol, (query as EvdeFen.Sql.SqlParser).GetStatement(), true, dfsn as System.String, dr, caseinsensitive);
      (q as CacheSqlModifier).Modify (query as EvdeFen.Sql.SqlParser);

      var s = (query as SqlParser).GetSelect();
      return s as SqlQueryStatement;
    }

    /// <summary>
    /// Chooses the columns to replicate and enforces that a key is selected. A null cache statement
    /// or a * among its columns means every remote column not excluded; otherwise only the named,
    /// non-excluded columns are used with their aliases.
    /// </summary>
    private static EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> GetReplicateColumns (ColumnInfoCollection rtcol, SqlStatement rq, SqlCollection<SqlColumn> ts) {
      var rtf = new SqlCollection<SqlColumn> ();

      bool sp = rq == null;
      bool fs = sp;

      if (rq != null) {
        var rqcol = rq.GetColumns();

        for (var i = 0; i < (rqcol as EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>).Size () ; i++) {
          var h = (rqcol as EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>).Get (i);

          // Columns named before a * stay in the list, and the full column set is appended after
          // them; the key test is treated as passed.
          if ((EvdeFen.Sql.SqlColumn) h is SqlWildcardColumn) {
            sp = true;
            fs = true;
            break;
          }

          if (!ContainsColumn (ts, (h as EvdeFen.Sql.SqlColumn).GetColumnName ())) {
            (rtf as SqlCollection<SqlColumn>).Add((SqlColumn) new SqlGeneralColumn ((h as EvdeFen.Sql.SqlColumn).GetColumnName(), (h as EvdeFen.Sql.SqlColumn).GetAlias() ));
          }

          // Key lookup uses the remote column metadata; a name not found there counts as a non-key
          // column.
          if (!fs) {
            var col = rtcol.ColumnByName ((h as EvdeFen.Sql.SqlColumn).GetColumnName ());
            if (col is EvdeFen.Sql.ColumnInfo) {
              if (((EvdeFen.Sql.ColumnInfo)col).GetIsKey()) {
                fs = true;
              }
            }
          }
        }
      }

      // Without a key column selected the rows could not be matched in the cache, so the command
      // stops with a ReplicationException.
      if (!fs) {
        throw new MelmeTro.MIRORELException("ReplicationException", "You must SELECT the primary key to replicate this table.");
      }

      if (sp) {
        // Wildcard path: every remote column not in the excluded list is added with its own name
        // as alias.
        for (var i = 0; i < rtcol.Count () ; i++) {
          var col = rtcol.ColumnAt (i);

          if (!ContainsColumn (ts, ((EvdeFen.Sql.ColumnInfo)col).GetColumnName ())) {
            (rtf as EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>).Add (new SqlGeneralColumn (((EvdeFen.Sql.ColumnInfo) col).GetColumnName(), (col as EvdeFen.Sql.ColumnInfo).GetColumnName ()));
          }
        }
      }

      var tf = rtf as SqlCollection<SqlColumn>;

      return tf as EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>;
    }
  }
}
