/*
 * Rewrites parsed SQL for a cache store and runs the commands that fill, query and change that
 * store. CacheSqlModifier walks a statement's tables and columns. It shortens names to a
 * configured maximum length, optionally drops vowels and adds numeric suffixes to keep names
 * distinct, and records the tables it trims. CacheCommandBase supplies shared reader opening and
 * result-set wrapping, and closes the connection when execution throws. CacheCommand runs cache
 * statements through the schema cache manager under a temporary result-cache key. CacheLoadCommand
 * reissues the load query as a truncating CACHE statement, CacheQueryCommand reads the memory
 * query back, and CacheExecuteCommand parameterizes SQL, creates the insert target table and
 * executes against the cache access.
 */
using System;
using System.Data;
using EvdeFen.Sql;
using MelmeTro;

namespace Asn1Codec
{
  /// <summary>
  /// Rename modifier.
  /// </summary>
  internal sealed class CacheSqlModifier : SqlModifier
  {
    /// <summary>
    /// When true, aliases take part in renaming and Visit(SqlTable) hands tables to the base
    /// visitor unchanged; when false, tables are rebuilt with trimmed names.
    /// </summary>
    private bool isGlobal;
    /// <summary>
    /// Read from ColumnNameMaxLength; ShortenName treats -1 as no limit, while TrimName only acts
    /// when it is above zero.
    /// </summary>
    private int maxColumnLength;
    /// <summary>
    /// Per-table map from original column name (or alias, in global mode) to shortened name, built
    /// once in the constructor and only read by Visit(SqlColumn).
    /// </summary>
    private TypedHashtable<string, TypedHashtable<string, string>> renamedColumns;
    /// <summary>
    /// Gates TrimName; it is only consulted during visits, so assigning it after
    /// BuildRenamedColumns does not affect the rename map.
    /// </summary>
    private bool trimNames;

    /// <summary>
    /// Both cases, including y; ShortenName removes each of these from the name in turn when vowels
    /// are not kept.
    /// </summary>
    private static string[] Vowels = new string[] {
      "a", "e", "i", "o", "u", "y", "A", "E", "I", "O", "U", "Y"
    };


    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="columns">Column information.</param>
    /// <param name="statement">Statement.</param>
    /// <param name="global">Global option.</param>
    /// <param name="separator">Table name delimiter.</param>
    /// <param name="source">Configuration information.</param>
    /// <param name="discard">Identifier discarding flag.</param>
    public CacheSqlModifier(
      TypedHashtable<string, ColumnInfoCollection> columns,
      SqlStatement statement,
      bool global,
      string separator,
      CacheConfig source,
      bool discard)
    {
      // Filled by Visit(SqlTable) with the tables whose names were trimmed, and returned by
      // GetTables.
      O = new TypedHashtable<string, SqlTable>();
      // Starts false; Visit(SqlColumn) sets Y to true only while the base visitor walks a
      // non-general column, so general columns nested inside are built without an alias.
      Y = false;
      trimNames = false;

      // X is passed as the keep-vowels flag to every ShortenName call.
      X = source.ColumnNameIncludesVowels;
      maxColumnLength = source.ColumnNameMaxLength;

      isGlobal = global;
      // BuildRenamedColumns reads maxColumnLength, X and isGlobal, so they must be assigned before
      // this call.
      renamedColumns = BuildRenamedColumns(columns, statement);
      base.s = separator;
      trimNames = discard;
    }

    /// <summary>
    /// Gets the list of modified tables.
    /// </summary>
    /// <returns>List of modified tables.</returns>
    public TypedHashtable<string, SqlTable> GetTables()
    {
      return O;
    }

    /// <summary>
    /// Visits a SQL table and modifies it.
    /// </summary>
    /// <param name="table">SQL table.</param>
    /// <returns>Modified SQL table, or SQL table if no modification is needed.</returns>
    protected override SqlTable Visit(SqlTable table)
    {
      string name;

      // A table whose trimmed name differs is recorded once, keyed by a path part of its original
      // name, as a bare table holding only the separator and the trimmed name.
      if (trimNames)
      {
        name = TrimName(table.GetName());
        if (!StringUtil.ru(name, table.GetName()))
        {
          string key = MelmeTro.includes.infoModal_rst.GetPathPart<string>(table.GetName(), 971, 1020);
          // The first entry for a key is kept when the same table is visited again.
          if (!O.ContainsKey(key))
          {
            O.Put(key,
              new SqlTable(null, base.s, name,
                null, null, null, null, null));
          }
        }
      } else {
        name = table.GetName();
      }

      // Outside global mode the table is rebuilt with a null catalog, the separator in the schema
      // position and the trimmed name, unless the catalog, schema and name checks below send it
      // unchanged to the base visitor.
      if (!isGlobal)
      {
        if (StringUtil.aR(table.GetCatalog())
          && StringUtil.aR(table.GetSchema())
          && StringUtil.ru(name, table.GetName()))
        {
          return base.Visit(table);
        }

        SqlJoin join = table.GetJoin();
        if (join != null)
        {
          // The joined table is visited recursively so it gets the same rewriting; the join is
          // then rebuilt keeping its type, condition and flags.
          ISqlElement e = Visit(join.GetTable());
          join = new SqlJoin(join.GetJoinType(), (SqlTable)e,
            join.GetCondition(), (join).IsEach(), (join).HasOuter());
        }

        object element = table.GetNestedJoin();
        // Only a nested join that is itself a SqlTable is visited; any other value is passed
        // through as it is.
        if (element is SqlTable)
        {
          element = Visit((SqlTable)element);
        }

        SqlTable tbl;
        // The alias is carried over only when the original table has one.
        if (table.HasAlias())
        {
          tbl = new SqlTable(null, base.s, name,
            table.GetAlias(), join, (SqlTable)element, table.GetQuery(), table.GetTableValueFunction());
        }
        else
        {
          tbl = new SqlTable(null, base.s, name, null, join, element as SqlTable, table.GetQuery(), table.GetTableValueFunction());
        }

        return tbl;
      }

      return base.Visit(table);
    }

    /// <summary>
    /// Visits a SQL column and modifies it.
    /// </summary>
    /// <param name="column">SQL column.</param>
    /// <returns>Modified SQL column, or SQL column if no modification is needed.</returns>
    protected override SqlColumn Visit(SqlColumn column)
    {
      SqlExpression col;

      // Only general, non-wildcard columns are renamed; every other column is walked by the base
      // visitor.
      if ((column is SqlGeneralColumn && !(column is SqlWildcardColumn)))
      {
        // In global mode an aliased column is looked up by its alias, which is how
        // BuildRenamedColumns keyed aliases.
        string name = (column).HasAlias() && isGlobal ? column.GetAlias() : column.GetColumnName();
        string tb_name = StringUtil.Rl(column.GetTableName());
        // When the column's table name fails the StringUtil.aR check, the lookup key is taken from
        // the statement's table name instead.
        if (StringUtil.aR(tb_name))
        {
          tb_name = MelmeTro.includes.infoModal_rst.GetPathPart<string>(_statement.GetTableName(), 752, 711);
        }

        // The name changes only when both the table key and the column name are present in the
        // rename map; otherwise it stays as it is.
        if (renamedColumns.ContainsKey(tb_name))
        {
          TypedHashtable<string, string> cols = renamedColumns.Get2(tb_name);
          if (cols.ContainsKey(name))
          {
            name = cols.Get2(name);
          }
        }

        // In global mode the column is kept when its alias already matches the new name. In the
        // columns clause outside a nested visit, the new name becomes the alias and the column
        // name stays. Otherwise the alias is dropped.
        if (isGlobal)
        {
          if (StringUtil.ru(column.GetAlias(), name))
          {
            col = column;
          }
          else if (_clause == SqlModifier.CLAUSE_TYPE.COLUMNS && !Y)
          {
            col = new SqlGeneralColumn(column.GetTable(), column.GetColumnName(), name, column.GetValueExpr());
          }
          else
          {
            col = new SqlGeneralColumn(column.GetTable(), column.GetColumnName(), column.GetValueExpr());
          }
        }
        else
        {
          // Outside global mode the table reference is trimmed and the new name replaces the
          // column name itself; the old alias survives only at the top level of the columns
          // clause.
          SqlTable tbl = TrimTable(column.GetTable());
          if (_clause == SqlModifier.CLAUSE_TYPE.COLUMNS && !Y)
          {
            col = new SqlGeneralColumn(tbl, name, column.GetAlias(), column.GetValueExpr());
          }
          else
          {
            col = new SqlGeneralColumn(tbl, name, column.GetValueExpr());
          }
        }
      }
      else
      {
        // Y is saved and restored so an enclosing nested visit keeps its own value after this one
        // returns.
        bool outerY = Y;
        Y = true;
        column = base.Visit(column);
        Y = outerY;
        col = column;
      }

      return (SqlColumn)col;
    }

    private TypedHashtable<string, TypedHashtable<string, string>> BuildRenamedColumns(TypedHashtable<string, ColumnInfoCollection> columns, SqlStatement statement)
    {
      // The first pass shortens every known column per table in order, checking each against names
      // already produced for that table. For example, with vowels dropped and a maximum of 5,
      // customer_name becomes cstmr_nm and is cut to cstm; customer_no then clashes and becomes
      // cst0.
      TypedHashtable<string, TypedHashtable<string, string>> table_renamed_columns = new TypedHashtable<string, TypedHashtable<string, string>>();
      if (columns != null && columns.GetCount() > 0)
      {
        ArrayListEnumerator keys = columns.GetKeyList();
        while (keys.HasNext())
        {
          string table_name = (string)keys.Next();
          ColumnInfoCollection col = columns.Get2(table_name);

          TypedList<string> used = new TypedList<string>();
          TypedHashtable<string, string> l1 = new TypedHashtable<string, string>();
          table_renamed_columns.Put(table_name, l1);
          for (int i = 0; i < col.B(); i++)
          {
            EvdeFen.Sql.ColumnInfo cinfo = col.ColumnAt(i);
            string name = ShortenName(used, cinfo.GetColumnName(), maxColumnLength, X);
            used.Add(name);
            l1.Put(cinfo.GetColumnName(), name);
          }
        }
      }

      // The second pass covers the statement's selected columns. Its used lists are kept per table
      // in t_sel_columns, separate from the first pass, so new names are only checked against
      // other names from this pass.
      TypedHashtable<string, TypedList<string>> t_sel_columns = new TypedHashtable<string, TypedList<string>>();
      SqlCollection<SqlColumn> sel_columns = statement.GetColumns();
      for (int i = 0; i < sel_columns.Size(); i++)
      {
        SqlColumn column = sel_columns.Get(i);
        if (column is SqlGeneralColumn && !(column is SqlWildcardColumn))
        {
          string table_name = column.GetTableName();

          // The rename-map key is derived with GetPathPart from the statement's table name when
          // the column has none, and from the column's own table name otherwise.
          if (StringUtil.aR(table_name))
          {
            table_name = MelmeTro.includes.infoModal_rst.GetPathPart<string>(statement.GetTableName(), 789, 802);
          }
          else
          {
            table_name = MelmeTro.includes.infoModal_rst.GetPathPart<string>(table_name, 135, 176);
          }

          TypedList<string> used;
          TypedHashtable<string, string> l1;
          if (t_sel_columns.ContainsKey(table_name))
          {
            used = t_sel_columns.Get2(table_name);
            // The map for this key was stored in table_renamed_columns the first time the key was
            // seen, so it is present here.
            l1 = table_renamed_columns.Get2(table_name);
          }
          else
          {
            used = new TypedList<string>();
            t_sel_columns.Put(table_name, used);
            if (table_renamed_columns.ContainsKey(table_name))
            {
              l1 = table_renamed_columns.Get2(table_name);
            }
            else
            {
              l1 = new TypedHashtable<string, string>();
              table_renamed_columns.Put(table_name, l1);
            }
          }

          // Aliases are always shortened and overwrite any entry; plain column names are shortened
          // only when absent, so names from the first pass win.
          if (column.HasAlias() && isGlobal)
          {
            string name = ShortenName(used, (column).GetAlias(), maxColumnLength, X);
            used.Add(name);
            l1.Put((column).GetAlias(), name);
          }
          else
          {
            if (!l1.ContainsKey((column).GetColumnName()))
            {
              string name = ShortenName(used, (column).GetColumnName(), maxColumnLength, X);
              used.Add(name);
              l1.Put((column).GetColumnName(), name);
            }
          }
        }
      }

      return table_renamed_columns;
    }

    private string TrimName(string value)
    {
      string name = value;
      // Acts only with trimming on and a positive limit, and only on names at least as long as the
      // limit.
      if (trimNames && maxColumnLength > 0)
      {
        if (name.Length >= maxColumnLength)
        {
          // The text from the last underscore onward is kept and the part before it is cut to make
          // room. For example, with a limit of 10, order_details_archive becomes or_archive. A
          // name whose only underscore is at position 0 is simply cut.
          if (value.LastIndexOf('_') > 0)
          {
            string trash = ByteConverter.Substring(value, 0, value.LastIndexOf('_'));
            string rename = ByteConverter.SubstringFrom(value, value.LastIndexOf('_'));
            // When the suffix alone exceeds the limit, Math.Max leaves no prefix and the suffix is
            // then cut to the limit.
            name = ByteConverter.Substring(trash, 0, Math.Max(0, maxColumnLength - rename.Length)) + rename;
            if (name.Length > maxColumnLength)
            {
              name = ByteConverter.Substring(name, 0, maxColumnLength);
            }
          }
          else
          {
            name = ByteConverter.Substring(value, 0, maxColumnLength);
          }
        }
      }

      return name;
    }

    private SqlTable TrimTable(SqlTable source)
    {
      // Null passes through, and a table whose name does not change is returned as the same
      // instance; otherwise it is copied with only the name replaced.
      object table = source;
      if (source != null)
      {
        string name = TrimName(source.GetName());
        if (!StringUtil.ru(name, source.GetName()))
        {
          if (source.HasAlias())
          {
            table = new SqlTable(source.GetCatalog(), source.GetSchema(), name, source.GetAlias(), source.GetJoin(), source.GetNestedJoin(), source.GetQuery(), source.GetTableValueFunction());
          }
          else
          {
            table = new SqlTable(source.GetCatalog(), source.GetSchema(), name, null, source.GetJoin(), source.GetNestedJoin(), source.GetQuery(), source.GetTableValueFunction());
          }
        }
      }

      return (SqlTable)table;
    }

    private static string ShortenName(TypedList<string> used, string name, int maxLength, bool keepVowels)
    {
      string col_name = name;
      if (!keepVowels)
      {
        string[] vowels = Vowels;
        foreach (string vowel in vowels)
        {
          col_name = col_name.Replace(vowel, "");
        }
      }

      // Names are cut to one less than the maximum, leaving at least one character for a numeric
      // suffix; -1 skips the cut.
      if (maxLength != -1 && col_name.Length > maxLength - 1)
      {
        col_name = ByteConverter.Substring(col_name, 0, maxLength - 1);
      }

      // With no maximum, the limit is int.MaxValue, so suffix room never runs out.
      int limit = maxLength == -1 ? int.MaxValue : maxLength;
      int length = col_name.Length;
      // On a clash, one more character is cut and a numeric suffix is tried while its digit count
      // fits within limit - 1 - length.
      while (ContainsName(used, col_name))
      {
        // When every character has been cut away and the name still clashes, shortening fails with
        // an exception naming the original column.
        if (length <= 0)
        {
          throw new MIRORELException("CacheSqlModified", StringUtil.FM("The '{0}' column name could not be trimmed with max column size.", new string[] { name }));
        }

        length--;
        col_name = ByteConverter.Substring(col_name, 0, length);

        // Suffixes 0, 1, 2 and so on are tried while their digit count fits in limit - 1 - length.
        // If none is free, the outer loop cuts another character and tries again.
        for (int i = 0; ; i++)
        {
          if (limit - 1 - length < i.ToString().Length)
          {
            break;
          }

          if (!ContainsName(used, col_name + i))
          {
            col_name = col_name + i;
            break;
          }
        }
      }
      return col_name;
    }

    private static bool ContainsName(TypedList<string> used, string name)
    {
      // Linear scan comparing each used entry with StringUtil.ru; the first match returns true.
      for (int i = 0; i < used.GetCount(); i++)
      {
        if (StringUtil.ru(name, used.Get(i)))
        {
          return true;
        }
      }

      return false;
    }
  }

  /// <summary>
  /// Common base class for all data access readers.
  /// </summary>
  public abstract class CacheCommandBase : BaseDataStatement
  {
    /// <summary>
    /// Set and cleared by CacheCommand around cache statement execution.
    /// </summary>
    internal string cacheName;
    internal SqlTable cacheTable;

    /// <summary>
    /// Memory query execution.
    /// Execute query when storing data into memory.
    /// </summary>
    /// <param name="connection">Cache data access.</param>
    /// <param name="query">Query.</param>
    /// <param name="behavior">Command behavior.</param>
    /// <returns>IDataReader.</returns>
    protected internal IDataReader OpenReader(CacheDataAccess connection, string query, int behavior)
    {
      // On success the connection is left open because the returned reader still needs it. On any
      // failure it is closed before the converted exception is thrown.
      object reader;
      try
      {
        connection.OpenConnection();
        // KeyInfo is always added to whatever flags the behavior value maps to.
        reader = connection.ExecuteReader(query, ParameterBinder.w(behavior) | CommandBehavior.KeyInfo, Parameters);
      }
      catch (Exception e)
      {
        connection.CloseConnection();
        throw SqlErrors.AsComException(e);
      }

      return reader as IDataReader;
    }

    // Execute query when counting the number of stored data.
    protected internal IDataReader OpenReaderFromCommand(CacheDataAccess connection, string query, int behavior)
    {
      object reader;

      try
      {
        connection.OpenConnection();
        // Same as OpenReader, but goes through ExecuteRawReader.
        reader = connection.ExecuteRawReader(query, ParameterBinder.w(behavior) | CommandBehavior.KeyInfo, Parameters);
      }
      catch (Exception e)
      {
        connection.CloseConnection();
        throw SqlErrors.AsComException(e);
      }

      return reader as IDataReader;
    }

    protected internal override IResultSet WrapResultSet(IResultSet result)
    {
      // A ResultSetWrapper around the base-wrapped result is registered as the active session, but
      // the base-wrapped result itself is what is returned.
      result = base.WrapResultSet(result);

      object ret = new ResultSetWrapper(ConnectionContext, GetTable2(), Parser);
      (ret as ResultSetWrapper).SetReader(result);
      ConnectionContext.SetActiveSession(ret as ResultSetWrapper);

      return result;
    }

    protected internal IResultSet CreateResultSet(CacheDataAccess connection, string query, IDataReader reader)
    {
      object result;

      try
      {
        // The reader is wrapped as a single result set with -1 and no data access; a failure in
        // construction closes the connection before rethrowing.
        result = new dbops.RealDbSingleResultSet(reader, -1, (dbops.RealDbDataAccess)null);
      }
      catch (Exception e)
      {
        connection.CloseConnection();
        throw SqlErrors.AsComException(e);
      }

      return result as IResultSet;
    }
  }

  internal sealed class CacheCommand : CacheCommandBase
  {
    /// <summary>
    /// Scopes holds the connection given to AssignConnection; IsEnabled is set by CreateResultSet
    /// and read by WrapResultSet, so CreateResultSet must run first.
    /// </summary>
    private JsonStateTracker.ScopeFrame state;

    public CacheCommand()
    {
      state = new JsonStateTracker.ScopeFrame();
      state.Scopes = null;
      cacheName = null;
    }

    public string GetCacheName()
    {
      return cacheName;
    }

    public void SetCacheName(string filename)
    {
      cacheName = filename;
    }
    public void AssignConnection(CacheDataAccess _connection_cacheimpl)
    {
      // This connection takes precedence over the schema cache's default access in
      // CreateResultSet.
      state.Scopes = _connection_cacheimpl;
    }

    protected internal override IResultSet CreateResultSet()
    {
      object parser = Parser;
      SqlCacheStatement global_statement;
      SqlCacheManager V;
      object d;
      object result;

      // IsEnabled is true only when the parser carries a cache statement that is a select or
      // get-deleted statement.
      state.IsEnabled = (parser as SqlParser).GetCache() != null
        && (
          (parser as SqlParser).GetCache().GetCacheStatement()
              is SqlSelectStatement
          || (parser as SqlParser).GetCache().GetCacheStatement()
              is SqlGetDeletedStatement);

      V = ConnectionContext.GetSchemaCache();

      // The assigned connection is used when present; otherwise the schema cache's shared access
      // is used, and having neither is an error.
      object Kc = state.Scopes;
      if ((Kc as CacheDataAccess) == null)
      {
        Kc = V.cacheAccess;
      }

      if ((Kc as CacheDataAccess) == null)
      {
        throw ErrorFactory2.Y("ExecutionException", "Cannot execute command: Cache has not been configured.", new object[0]);
      }

      global_statement = (SqlCacheStatement)Parser.GetStatement();

      // A statement without an inner cache statement is accepted only when it is a rename or
      // transaction statement.
      if ((global_statement.GetCacheStatement() == null)
        && !((global_statement).IsRenameStatement()
          || (global_statement).IsTransactionStatement()))
      {
        throw ErrorFactory2.Y("ExecutionException",
          "Invalid query [{0}].", new object[] { Parser.GetOriginal() });
      }

      // A missing or select cache statement goes through ExecuteCacheStatement; a get-deleted
      // statement goes through CacheAndCountRows; anything else is rejected.
      if (!((global_statement).GetCacheStatement() != null
        && !((global_statement).GetCacheStatement()
          is SqlSelectStatement)))
      {
        // d holds a key only when EnsureCacheName created it, so the finally block removes that
        // key and clears cacheName, while a name set through SetCacheName is left in place.
        d = null;
        try
        {
          d = EnsureCacheName();
          result = V.ExecuteCacheStatement(cacheName, (CacheDataAccess)Kc,
            global_statement, Parameters);
        }
        finally
        {
          if (!StringUtil.aR((string)d))
          {
            ResultCacheManager.Remove((string)d);
            cacheName = null;
          }
        }
      }
      else if ((global_statement).GetCacheStatement()
        is SqlGetDeletedStatement)
      {
        d = null;
        try
        {
          d = EnsureCacheName();
          result = V.CacheAndCountRows(cacheName, Kc as CacheDataAccess, global_statement,
            Parameters);
        }
        finally
        {
          if (!StringUtil.aR(d as string))
          {
            ResultCacheManager.Remove(d as string);
            cacheName = null;
          }
        }
      }
      else
      {
        throw ErrorFactory2.Y("CacheStatement", "Unsupported cache query: {0}",
          new object[] { BaseDataStatement.CreateBuilder().Build(global_statement.GetCacheStatement()) });
      }

      return result as IResultSet;
    }

    protected internal override IResultSet WrapResultSet(IResultSet set)
    {
      // The row count is read before wrapping, because a paged result is closed below and
      // replaced.
      int rowsAffected = set.GetRowsAffected();
      if (state.IsEnabled)
      {
        ConnectionContext.LogMessage(TraceMessages.FormatMessage(
          "Cache: {0} rows inserted or updated.", new object[] { rowsAffected }), 1);
      }
      else if (ConnectionContext.GetConnectionBool("offline", false))
      {
        // Offline connections pass the value from ParameterBinder.x and the last execution time to
        // ParameterBinder.M.
        long file_system_usage = ParameterBinder.x(set);
        ParameterBinder.M(ConnectionContext, Parser, Behavior, file_system_usage, LastExecutionTicks);
      }

      set = base.WrapResultSet(set);

      object fl = set;
      // A paged result is closed and replaced by an empty result carrying the row count; errors
      // from Close are ignored so the replacement still happens.
      if (fl != null && fl is PagedResultSet)
      {
        try
        {
          set.Close();
        }
        catch (Exception)
        {
        }

        set = new EmptyResultSet(rowsAffected);
      }

      return set;
    }

    private string EnsureCacheName()
    {
      // A new key is created and flagged only when no name is set yet; otherwise null is returned
      // so the caller does not remove a name it did not create.
      if (StringUtil.aR(cacheName))
      {
        cacheName = ResultCacheManager.GetCachedKey(this, FlexDate.Empty());
        ResultCacheManager.SetFlag(cacheName, true);
        return cacheName;
      }
      else
      {
        return null;
      }
    }
  }

  internal sealed partial class CacheLoadCommand : CacheCommandBase
  {
    protected internal override IResultSet CreateResultSet()
    {
      object parser;
      CacheDataAccess connection;
      object cqry;
      object _wea_someobj;
      // Offline connections get an empty ColumnLookup and nothing is loaded.
      if (ConnectionContext.GetConnectionBool("offline", false))
      {
        return new ColumnLookup();
      }

      parser = ConnectionContext.GetSchemaCache();
      object una = parser;
      // With autocache the shared access is reused; otherwise a new access is built from the cache
      // provider and connection string and bound to this connection.
      if (ConnectionContext.GetConnectionBool("autocache", false))
      {
        connection = (una as SqlCacheManager).cacheAccess;
      }
      else
      {
        connection = new CacheDataAccess((una as SqlCacheManager).GetCacheProvider(), (parser as SqlCacheManager).GetCacheConnectionString());
        connection.SetConnection(ConnectionContext);
      }

      connection.Logger = ConnectionContext;

      // Above verbosity 10 the connection is not kept open between calls.
      if (ConnectionContext.GetVerbosity() > 10)
      {
        connection.KeepConnectionOpen = false;
      }

      (parser as SqlCacheManager).activeAccess = connection;

      // The load query is prefixed with CACHE WITH TRUNCATE and parsed again. It runs with no
      // cache name and an empty parameter collection when none is set. The access stored in
      // activeAccess above is the one CacheQueryCommand later uses when the connection is neither
      // offline nor autocache.
      _wea_someobj = SqlParser.Parse(
        "CACHE WITH TRUNCATE " + Parser.GetLoadMemoryQuery().GetQuery());
      cqry = (parser as SqlCacheManager).ExecuteCacheStatement((string)null, connection,
        ((SqlParser)_wea_someobj).GetCache(), Parameters != null ? Parameters : new QueryParameterCollection());

      return cqry as IResultSet;
    }
  }

  internal sealed class CacheQueryCommand : CacheCommandBase
  {
    protected internal override IResultSet CreateResultSet()
    {
      object parser = ConnectionContext.GetSchemaCache();
      object connection = null;
      // Offline and autocache use the shared access; otherwise the access left by the last load is
      // used.
      if (ConnectionContext.GetConnectionBool("offline", false)
        || ConnectionContext.GetConnectionBool("autocache", false))
      {
        connection = (parser as SqlCacheManager).cacheAccess;
      }
      else
      {
        connection = (parser as SqlCacheManager).activeAccess;
      }

      object psc = GetQuery();

      object statement;
      object _pp;
      IResultSet txn_statement;
      try
      {
        statement = ((SqlParser)psc).GetMemoryQuery().GetTableName();
        // Behavior is reset to 0 before the reader is opened with the memory query.
        Behavior = 0;
        _pp = OpenReader((connection as CacheDataAccess), (psc as SqlParser).GetMemoryQuery().GetQuery(), Behavior);
        // The memory query's table name is passed in the query argument of the base
        // CreateResultSet overload.
        txn_statement = this.CreateResultSet((CacheDataAccess)connection, statement as string, _pp as IDataReader);

      }
      catch (Exception KKS1)
      {
        object _x2 = KKS1;

        (connection as CacheDataAccess).CloseConnection();
        throw SqlErrors.AsComException((Exception)_x2);
      }

      return txn_statement;
    }
  }

  public class CacheExecuteCommand : CacheCommandBase
  {
    /// <summary>
    /// Preparation processing.
    /// </summary>
    protected internal override void PrepareParser()
    {
      SqlModifier mdfr;
      object a_;

      // A collection is created when none is set, so the parameterizer always has one to fill.
      if (Parameters == null)
      {
        Parameters = new QueryParameterCollection();
      }

      mdfr = new SqlParameterizer(ConnectionContext, Parameters);
      // When the parameterizer changes the statement, it is rebuilt as Sqlite text and parsed
      // again so Parser reflects the changes.
      if (((SqlParameterizer)mdfr).Modify(Parser))
      {
        a_ = SqlBuilder.CreateBuilder("Sqlite");
        Parser = SqlParser.Parse(((SqlBuilder)a_).Build(
            Parser.GetStatement()));
      }

      // Table is resolved from the final parser before base preparation runs.
      Table = GetTable2();


      base.PrepareParser();
    }

    /// <summary>
    /// Executes the command.
    /// </summary>
    /// <returns>Query processing result.</returns>
    protected internal override IResultSet CreateResultSet()
    {
      object dbrunner = ConnectionContext.GetSchemaCache();

      // Execution requires the schema cache's access; no fallback connection is tried.
      if ((dbrunner as SqlCacheManager).cacheAccess == null)
      {
        throw ErrorFactory2.Y("ExecutionException", "Cannot execute command: Cache has not been configured.", new object[0]);
      }

      IDataAccess database_connection = (dbrunner as SqlCacheManager).cacheAccess;
      (database_connection as CacheDataAccess).OpenConnection();

      try
      {
        // For inserts, the target table is created first when it does not exist.
        if (Parser.GetInsert() != null)
        {
          CreateCacheTable(ConnectionContext, (CacheDataAccess)database_connection,
            Table, Parser.GetInsert().GetColumns(), Parameters);
        }

        try
        {
          return ((CacheDataAccess)database_connection).ExecuteQuery(
            new SQLQuery(Parser, CommandType), Parameters, Behavior);

        }
        catch (Exception ex)
        {
          // The original query text and the error are logged before the converted exception is
          // thrown.
          ConnectionContext.LogMessage(
            "Executed query: " + Parser.GetOriginal() + ". ", 0);
          ConnectionContext.LogMessage(
            "Cache failed: " + StringUtil.cP(ex) + ".", 0);

          throw SqlErrors.AsComException(ex);
        }
      }
      finally
      {
        // The connection is closed only for statements that are not selects, so a select's result
        // can still read from it.
        if (!EvdeFen.Sql.SqlParser.IsSelect(Parser.GetOriginal()))
        {
          (database_connection as CacheDataAccess).CloseConnection();
        }
      }

    }

    /// <summary>
    /// Define the table to save in the cache.
    /// Firstly define the data type of the columns.
    /// </summary>
    /// <param name="_connection_sqliteimpl">Connection.</param>
    /// <param name="access">Cache data access.</param>
    /// <param name="_cachestatement">Table to create.</param>
    /// <param name="columns">Save columns.</param>
    /// <param name="parameters">QueryParameterCollection.</param>
    private static void CreateCacheTable(
      ApiServerConnectionBase _connection_sqliteimpl,
      CacheDataAccess access,
      SqlTable _cachestatement,
      SqlCollection<SqlColumn> columns,
      QueryParameterCollection parameters)
    {
      object builder;
      bool value;
      object ss;
      int i;
      object column;
      object _used_exceptwithoutall;
      object val;
      object mmvvr;

      // Nothing happens when the table already exists.
      if (!access.TableExists(_cachestatement))
      {
        builder = access.GetConnection();

        // FlexibleSchema, false by default, chooses between building column types from the
        // inserted values and copying the schema through a schema-only cache query.
        value = AppConfig.ConfigReader.GetConfigAsBoolean(DbOptions.FlexibleSchema, false);

        if (value)
        {
          ss = new TextBuilder();

          for (i = 0; i < columns.Size(); i++)
          {
            column = columns.Get(i);
            // Only general columns contribute a definition; the type comes from the evaluated
            // value, using code 8 for NUMBER values and code 16 with length 65535 for everything
            // else.
            if (column is SqlGeneralColumn)
            {
              val = ((SqlColumn)column).EvaluateValue();
              if (((SqlValue)val).GetValueType()
                == SqlValueType.NUMBER)
              {
                _used_exceptwithoutall = ((QueryConnection)builder).GetTypeSpecifier(false, 8, -1, -1, -1);
              }
              else if (((SqlValue)val).GetValueType()
                == SqlValueType.NUMBER)
              {
                _used_exceptwithoutall = (builder as QueryConnection).GetTypeSpecifier(false, 6, -1, -1, -1);
              }
              else
              {
                _used_exceptwithoutall = (builder as QueryConnection).GetTypeSpecifier(false, 16, 65535, -1, -1);
              }

              // A comma goes before every definition except the first.
              if (((TextBuilder)ss).Length > 0)
              {
                ((TextBuilder)ss).Append(", ");
              }

              ((TextBuilder)ss).Append((builder as QueryConnection).QuoteIdentifier2(
                ((SqlColumn)column).GetColumnName())).Append(" ").Append((string)_used_exceptwithoutall);
            }
          }

          object zeros;

          zeros = new TextBuilder();

          (zeros as TextBuilder).Append("CREATE TABLE ").Append(((QueryConnection)builder).GetTableName(_cachestatement))
            .Append(" (").Append(ss as TextBuilder).Append(")");

          // The CREATE TABLE runs with an empty parameter collection.
          access.ExecuteNonQuery(((TextBuilder)zeros).ToString(), new QueryParameterCollection());
        }
        else
        {
          // The table name is bracket-quoted with any closing bracket doubled.
          string select_query = "CACHE SCHEMA ONLY SELECT * FROM [" + _cachestatement.GetName().Replace("]", "]]") + "]";

          mmvvr = new CacheStatementFactory().CreateStatement(_connection_sqliteimpl, 1, select_query);

          try
          {
            object fj = ((BaseDataStatement)mmvvr).ExecuteQuery2((QueryParameterCollection)null);
            ((IResultSet)fj).Close();
          }
          finally
          {
            // The transaction is ensured and the statement's resources are released even when the
            // schema query fails.
            access.GetConnection().EnsureTransaction(true);
            ((BaseDataStatement)mmvvr).CloseResources();
          }
        }
      }
    }
  }
}
