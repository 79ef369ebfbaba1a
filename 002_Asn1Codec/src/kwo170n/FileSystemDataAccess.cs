/*
 * Keeps tables as in-memory rows and column descriptions and runs simple parsed statements against
 * them, while transaction and most catalog calls go to the nvp held in _connection.K. ExecuteQuery
 * checks the parsed statement and hands it to SelectRows, InsertRow, CreateTable or DropTable;
 * only the select path returns rows, and every other path returns a rows-affected result. The
 * tables live in m_MetadataCache, and AddTable, DropTable, InsertRow and SelectRows touch it
 * inside regions released on the static LockTarget. SelectRows filters the cached rows through
 * FilterRows and Matches and wraps them in MemoryResultSet. When that cursor reads a null value,
 * it checks the null marker that InsertRow wrote.
 */
using System;
using System.Collections;

namespace kwo170n
{
  class FileSystemDataAccess : nvp, IObjectTreeNode
  {
    public const String LastResultInfo = "LastResultInfo";
    public const String Success = "Success";
    public const String ErrorStatusCode = "ErrorStatusCode";
    public const String ErrorMessage = "ErrorMessage";
    public const String ErrorDescription = "ErrorDescription";

    /// <summary>
    /// The suffix for INSERT statement table name.
    /// </summary>
    public const string INSERT_SUFFIX = "@INSERT";

    /// <summary>
    /// The suffix for UPDATE statement table name.
    /// </summary>
    public const string UPDATE_SUFFIX = "@UPDATE";

    /// <summary>
    /// The suffix for DELETE statement table name.
    /// </summary>
    public const string DELETE_SUFFIX = "@DELETE";

    /// <summary>
    /// The suffix for UPSERT statement table name.
    /// </summary>
    public const string UPSERT_SUFFIX = "@UPSERT";

    /// <summary>
    /// The maxrows value that reuses the cached column metadata of the table.
    /// </summary>
    public const int USE_CACHED_METADATA = -100;

    /// <summary>
    /// The in-memory tables, keyed by the upper-case table name.
    /// </summary>
    private nn<string, nwg> m_MetadataCache;

    private IObjectTreeNode m_Parent;

    /// <summary>
    /// K holds the nvp given to the constructor and serves transactions and catalog calls; H is
    /// assigned only in SetConnection and serves options, value formatting and parsing, metadata
    /// lookup and query execution.
    /// </summary>
    private RMH.N _connection;

    /// <summary>
    /// Static, so one lock object is shared by every instance even though each instance has its own
    /// m_MetadataCache.
    /// </summary>
    private static Object LockTarget = new Object();

    public FileSystemDataAccess(nvp connection)
    {
      _connection = new RMH.N();
      this.m_MetadataCache = new nn<string, nwg>();

      IObjectTreeNode parent = connection;

      // parent is the same object as connection; the cast back to nvp cannot fail.
      this._connection.K = (nvp)parent;
    }

    public void SetParent(IObjectTreeNode parent)
    {
      this.m_Parent = parent;
    }

    public IObjectTreeNode GetParent()
    {
      return this.m_Parent;
    }

    public DatabaseOptions GetDbOption()
    {
      // Depends on SetConnection having supplied H; the result of H.mS() is cast directly, so a
      // different type throws InvalidCastException.
      return (DatabaseOptions)this._connection.H.mS();
    }

    public void SetConnection(IConnectionInfo connection)
    {
      this._connection.H = (nvL)connection;
    }

    /// <summary>
    /// Get the auto-commit state.
    /// </summary>
    /// <returns>The auto-commit state.</returns>
    public bool GetAutoCommit()
    {
      // Without K, auto-commit reads as true and the isolation level as 0, and the setters and
      // transaction methods do nothing.
      return this._connection.K != null ? this._connection.K.GetAutoCommit() : true;
    }

    /// <summary>
    /// Set the auto-commit state.
    /// </summary>
    public void SetAutoCommit(bool autoCommit)
    {
      if (this._connection.K != null)
        this._connection.K.SetAutoCommit(autoCommit);
    }

    /// <summary>
    /// Begin the transaction.
    /// </summary>
    public void BeginTransaction()
    {
      if (this._connection.K != null)
        this._connection.K.BeginTransaction();
    }

    /// <summary>
    /// Commit the transaction.
    /// </summary>
    public void CommitTransaction()
    {
      if (this._connection.K != null)
        this._connection.K.CommitTransaction();
    }

    /// <summary>
    /// Rollback the transaction.
    /// </summary>
    public void RollbackTransaction()
    {
      if (this._connection.K != null)
        this._connection.K.RollbackTransaction();
    }

    /// <summary>
    /// Get the transaction isolation level.
    /// </summary>
    /// <returns>The transaction isolation level.</returns>
    public int GetIsolationLevel()
    {
      return this._connection.K != null ? this._connection.K.GetIsolationLevel() : 0;
    }

    /// <summary>
    /// Set the transaction isolation level.
    /// </summary>
    public void SetIsolationLevel(int isolationLevel)
    {
      if (this._connection.K != null)
        this._connection.K.SetIsolationLevel(isolationLevel);
    }

    public void Reset()
    {
    }

    public String[] GetCatalogs()
    {
      // Without K each catalog method returns an empty array. Where the code uses as, a result of
      // another type becomes null; where it uses a direct cast, a result of another type throws
      // InvalidCastException.
      return this._connection.K != null ? this._connection.K.GetCatalogs() as String[] : new String[0];
    }

    public SchemaDescription[] GetSchemas(String catalog)
    {
      return this._connection.K != null ? (SchemaDescription[])this._connection.K.GetSchemas(catalog) : new SchemaDescription[0];
    }

    public TableDescription[] GetTables(String catalog, String schema, String table)
    {
      return this._connection.K != null ? (TableDescription[])this._connection.K.GetTables(catalog, schema, table) : new TableDescription[0];
    }

    public TableDescription[] GetViews(String catalog, String schema, String table)
    {
      return this._connection.K != null ? (TableDescription[])this._connection.K.GetViews(catalog, schema, table) : new TableDescription[0];
    }

    public ColumnDescription[] GetColumns(String catalog, String schema, String table)
    {
      // Catalog and schema are unused, and K is never asked; only the in-memory table is read, and
      // it is not created, so an uncached table yields an empty array.
      Object t = this.GetMemoryTable(table, false);
      return !(t is nwg) ? new ColumnDescription[0] : (ColumnDescription[])((nwg)t).i();
    }

    public ESv[] GetIndexes(String catalog, String schema, String table)
    {
      return this._connection.K != null ? (ESv[])this._connection.K.GetIndexes(catalog, schema, table) : new ESv[0];
    }

    public ProcedureDescription[] GetProcedures(String catalog, String schema, String table)
    {
      return this._connection.K != null ? this._connection.K.GetProcedures(catalog, schema, table) as ProcedureDescription[] : new ProcedureDescription[0];
    }

    public ProcedureParameterDescription[] GetProcedureParameters(String catalog, String schema, String table)
    {
      return this._connection.K != null ? this._connection.K.GetProcedureParameters(catalog, schema, table) as ProcedureParameterDescription[] : new ProcedureParameterDescription[0];
    }

    public IResultCursor PrepareQuery(ESa theQuery)
    {
      // Unlike the catalog methods, a missing K gives null here rather than an empty result.
      return this._connection.K != null ? (IResultCursor)this._connection.K.PrepareQuery(theQuery) : null;
    }

    public IResultCursor ExecuteQuery(ESa theQuery, StatementParameterList parameters, int maxrows)
    {
      // The first non-null of a(), Z(), E() and T() selects the path, in that order. A statement
      // matching none of them, a create and a drop all report 0 rows, and an insert reports
      // InsertRow's count. maxrows matters only to InsertRow.
      EFX conversationQuery = (EFX)theQuery.y();
      int AppliedRows = 0;

      if (null != conversationQuery.a())
        return this.SelectRows(conversationQuery);
      else if (null != conversationQuery.Z())
        AppliedRows = this.InsertRow(conversationQuery.Z(), maxrows);
      else if (null != conversationQuery.E())
        this.CreateTable(conversationQuery.E());
      else if (null != conversationQuery.T())
      {
        this.DropTable(conversationQuery.T());
      }

      return this.CreateRowsAffectedResult(AppliedRows) as IResultCursor;
    }

    public void TestConnection()
    {
    }

    public void Connect()
    {
    }

    public void Disconnect()
    {
    }

    /// <summary>
    /// Returns the nvp held in K, which is the object passed to the constructor.
    /// </summary>
    public nvp GetNext()
    {
      Object p = this._connection.K;
      return (nvp)p;
    }

    public void ClearCache()
    {
      // Replaces the cache with a new empty one, so every in-memory table, its rows and its
      // columns are discarded.
      this.m_MetadataCache = new nn<string, nwg>();
    }

    private static String NormalizeName(String str)
    {
      // A name is passed through nwZ.w only when StringTools.jd reports false for it; otherwise it
      // comes back unchanged.
      if (!StringTools.jd(str))
      {
        str = nwZ.w(str);
      }
      return str;
    }

    /// <summary>
    /// Adds the table to the cache. The given table must not already exist in the cache.
    /// </summary>
    private void AddTable(nwg metadata)
    {
      Object o = LockTarget;
      Yd.w<object>(o, 552, 543);
      try
      {
        // The key comes from Http2ConnectionState.T on the table name; CreateTable, DropTable,
        // GetMemoryTable and InsertRow form their cache keys with the same method on a name.
        String key = (String)Http2ConnectionState.T<string>(metadata.J(), 286, 'Ĺ');

        this.m_MetadataCache.t(key, metadata);
      }
      finally { System.Threading.Monitor.Exit(o); }
    }

    /// <summary>
    /// Create new table and store into the memory cache.
    /// </summary>
    private void CreateTable(ERu createTable)
    {
      StatementTable selectableTable = (StatementTable)createTable.nk();
      String cacheKey = (String)Http2ConnectionState.T<string>(selectableTable.f(), 110, 'I');
      // An existing table is an error unless the statement allows it, in which case the table is
      // kept with its stored rows.
      if (OrdinalKeyList.b<object, Hashtable>(this.m_MetadataCache, cacheKey, 37, '!'))
      {
        if (!createTable.T())
        {
          throw ProviderMessages.T("ExecuteException", "The table [{0}] already exists.", new object[] { selectableTable.f() });
        }
        return;
      }

      ng<ColumnDescription> columnDefinitions = new ng<ColumnDescription>();
      // Ordinals are zero-based in declaration order: the first declared column gets 0, the second
      // 1, and so on.
      int ordinalPosition = 0;

      CloneableListEnumerator<ColumnDeclaration> columns = (CloneableListEnumerator<ColumnDeclaration>)createTable.B().g();
      try
      {
        while (columns.MoveNext())
        {
          ColumnDeclaration col = (ColumnDeclaration)columns.i;

          // col.K is passed as the text "true" or "false", not as a bool; nwZ.A also receives the
          // table name and the declaration's fields.
          Object col_s = nwZ.A(null, null, selectableTable.f(), col.R, col.v, ordinalPosition++, col.w(), col.H, false, col.K ? "true" : "false", "", "", col.n, false, "false", false);

          columnDefinitions.Add(col_s as ColumnDescription);
        }
      }
      finally
      {
        // Disposal happens even when building a column description throws, and then no table is
        // added.
        if (columns != null)
          ((IDisposable)columns).Dispose();
      }

      // AddTable requires that the key be absent.
      this.AddTable(new nwg(selectableTable.f(), columnDefinitions, new ng<IScriptItem>()));
    }

    /// <summary>
    /// Drop table and remove from the memory cache.
    /// </summary>
    private void DropTable(EFk dropTable)
    {
      StatementTable selectableTable = (StatementTable)dropTable.nk();
      Object gaurd = LockTarget;
      Yd.w<object>(gaurd, 236, 219);
      try
      {
        String cacheKey = (String)Http2ConnectionState.T<string>(selectableTable.f(), 123, '\\');
        // Dropping a table that is not cached does nothing and raises no error.
        if (OrdinalKeyList.b<object, Hashtable>(this.m_MetadataCache, cacheKey, 593, 'ɕ'))
        {
          this.m_MetadataCache.K(cacheKey);
        }
      }
      finally { System.Threading.Monitor.Exit(gaurd); }
    }

    private IResultCursor SelectRows(EFX theQuery)
    {
      EFC ResultSet = (EFC)theQuery.a();
      // The table name comes from the result-set node and is later cast to String, so a non-string
      // IConvertible throws InvalidCastException.
      System.IConvertible tableName = ((ERE)ResultSet).E();

      ng<IScriptItem> MergedRows = new ng<IScriptItem>();
      ColumnDescription[] columns = null;

      Object gaurd = LockTarget;
      Yd.w<object>(gaurd, 275, 292);
      try
      {
        // Passing false means a select on an unknown table creates nothing; it yields no rows and,
        // below, an empty column array.
        nwg cachedTable = this.GetMemoryTable((String)tableName, false);
        if (cachedTable != null)
        {
          // The row list is read and filtered under the lock, so later steps work on a separate
          // list.
          MergedRows = this.FilterRows(cachedTable.P() as ng<IScriptItem>, ResultSet.nU());
          columns = cachedTable.i() as ColumnDescription[];
        }
      }
      finally { MonitorExitProxy.e<object>(gaurd, 515, 'ɷ'); }

      if (null == columns)
        columns = new ColumnDescription[0];

      // FilterRows builds a new list on every call, so this pass keeps only the rows that satisfy
      // the condition on the list from the guarded step.
      MergedRows = this.FilterRows(MergedRows, ResultSet.nU());

      // Holds one entry, keyed the same way as the cache, that wraps the column array; the
      // executor and nLw.i both receive this map.
      nn<string, npw> tables = new nn<string, npw>();
      tables.t((String)Http2ConnectionState.T<string>((String)tableName, 146, 'µ'), new npw(columns));

      njE executor = new njE(this._connection.H);
      // executor.v runs on the original query and the map before nLw.i builds the query whose a()
      // receives the nwu table below.
      executor.v(theQuery, tables);

      EFX conersationQuery = (EFX)nLw.i(theQuery, tables, null);
      nwu table = new nwu(this._connection.H, (nHT)executor, (String)null, (String)null, ((ERE)ResultSet).E(), tables);
      conersationQuery.a().WG(table);

      // The rows handed to the cursor are the filtered list, not the cached list, so the cursor
      // never sees later inserts.
      return new MemoryResultSet(new nau(MergedRows, (ERE)conersationQuery.a(), this._connection.H, (nLX)null));
    }

    /// <summary>
    /// Store the inserted row in the memory table and return the rows affected.
    /// </summary>
    private int InsertRow(EFv insertTable, int MaxRows)
    {
      String targetTable = (String)insertTable.nk().f();

      IScriptItem FinalRecord = (IScriptItem)nBk.y();
      ng<string> resultList = new ng<string>();
      npT<ColumnDescription> metadata = new npw();
      try
      {
        // The suffix is stripped only for the connection lookup; the cache test and the stored row
        // use the unquoted or raw name. For example, ORDERS@INSERT is looked up on the connection
        // as ORDERS.
        String unquotedTable = nwZ.w(targetTable);
        String baseTable = this.StripSuffix(unquotedTable);
        // Cached columns are used only when MaxRows is -100 and the unquoted name is cached;
        // otherwise nLj.L asks the connection through H. Any failure leaves metadata as the empty
        // npw from above.
        if (MaxRows == USE_CACHED_METADATA && OrdinalKeyList.b<object, Hashtable>(this.m_MetadataCache, (String)Http2ConnectionState.T<string>(unquotedTable, 167, '\u0080'), 656, 'ʔ'))
          metadata = new npw(this.m_MetadataCache.e((String)Http2ConnectionState.T<string>(unquotedTable, 93, 'z')).i());
        else
          metadata = nLj.L((IConnectionInfo)this._connection.H, insertTable.nk().y(), insertTable.nk().v(), baseTable);
      }
      catch (System.Exception)
      {
      }

      npZ formatter = (npZ)this._connection.H.mD();
      npZ parser = (npZ)this._connection.H.mk();

      CloneableListEnumerator<ERj> enRow = (CloneableListEnumerator<ERj>)insertTable.nt().g();
      try
      {
        while (enRow.MoveNext())
        {
          ERj Row = (ERj)enRow.i;
          // This fallback, built with 16 and 2000, stays in use whenever the column lookup below
          // throws, including when metadata is not an npw and the as gives null.
          ColumnDescription subject = new ColumnDescription(Row.f(), 16, 2000);
          try
          {
            subject = (ColumnDescription)(metadata as npw).f(Row.f());
          }
          catch (System.Exception)
          {
          }

          SqlLiteral Expr = (SqlLiteral)Row.r();
          String columnName = (String)StringTools.RF(Row.f(), true);
          // A literal of kind y stores no value. Instead a marker key, built by
          // TwoPartConcatProxy.B from "null:" and the column name, is set to "true".
          // MemoryResultSet.CheckNullValue reads this marker to tell an explicit NULL from an
          // absent column.
          if (SqlLiteralKind.y == Expr.J())
          {
            FinalRecord.xz(TwoPartConcatProxy.B<string, string>("null:", columnName, '\u0019', 9), "true");
            resultList.Add(columnName);
          }
          else
          {
            Object InputData;
            // For type codes 7, 8, 15, 6 and 5 the value is rewritten with the connection's
            // formatter. A string is first parsed with the column's m() and X() only when aR.h
            // returns more than 0; a non-string is formatted directly. Other types use the
            // literal's own T(null) text.
            if (7 == subject.m() || 8 == subject.m() || 15 == subject.m() || 6 == subject.m() || 5 == subject.m())
            {
              Object rawValue = Expr.v();
              if (rawValue is String)
              {
                InputData = (String)rawValue;
                if (aR.h<string>(InputData as String, '°', 'Õ') > 0)
                {
                  Object parsed = parser.y((String)rawValue, subject.m(), subject.X());
                  InputData = formatter.X(parsed);
                }
              }
              else
              {
                InputData = formatter.X(rawValue);
              }
            }
            else
            {
              InputData = Expr.T(null);
            }

            // InputData is stored through as String, so a non-string result is stored as null.
            FinalRecord.xz(columnName, InputData as String);
            resultList.Add(columnName);
          }
        }
      }
      finally
      {
        if (enRow != null)
          ((IDisposable)enRow).Dispose();
      }

      Object gaurd = LockTarget;
      Yd.w<object>(gaurd, 902, 945);
      try
      {
        // Passing true creates the table with null columns when it is unknown, so an insert into a
        // table never created still succeeds. The column list is passed to N before the row is
        // added with u.
        nwg Container = this.GetMemoryTable(targetTable, true);
        Container.N(resultList);
        Container.u(FinalRecord);
      }
      finally { System.Threading.Monitor.Exit(gaurd); }

      // The count is 1 for every call, however many columns the row held.
      return 1;
    }

    /// <summary>
    /// Returns the cached table for c. When the table is absent, e decides between null and a new
    /// empty table with null columns, stored under the derived key. The method takes no lock
    /// itself; SelectRows and InsertRow call it inside their guarded regions.
    /// </summary>
    private nwg GetMemoryTable(String c, bool e)
    {
      String obj = (String)Http2ConnectionState.T<string>(c, 925, 'κ');
      if (OrdinalKeyList.b<object, Hashtable>(this.m_MetadataCache, obj, 384, 'Ƅ'))
      {
        return (nwg)this.m_MetadataCache.e(obj);
      }

      if (!e)
      {
        return null;
      }

      nwg k = new nwg(c, null, new ng<IScriptItem>());
      this.m_MetadataCache.t(obj, k);
      return k;
    }

    /// <summary>
    /// INSERT, UPDATE and DELETE are tested through FRC.F, and UPSERT is tested with EndsWith. A
    /// name with none of these suffixes comes back unchanged. For example, with ITEMS@UPSERT, Ek.M
    /// receives 0 and 12 - 7 = 5.
    /// </summary>
    private String StripSuffix(string stringValue)
    {
      if (FRC.F<string, string>(stringValue, INSERT_SUFFIX, 145, 171))
      {
        return (String)Ek.M(stringValue, 0, aR.h<string>(stringValue, 'Ć', 'ţ') - aR.h<string>(INSERT_SUFFIX, '\u0328', '\u034D'));
      }
      else if (FRC.F<string, string>(stringValue, UPDATE_SUFFIX, 963, 1017))
      {
        return (String)Ek.M(stringValue, 0, aR.h<string>(stringValue, 'İ', 'ŕ') - aR.h<string>(UPDATE_SUFFIX, 'ʉ', 'ˬ'));
      }
      else if (FRC.F<string, string>(stringValue, DELETE_SUFFIX, 739, 729))
      {
        return (String)Ek.M(stringValue, 0, aR.h<string>(stringValue, 'ě', 'ž') - aR.h<string>(DELETE_SUFFIX, '\u035D', '\u0338'));
      }
      else
      {
        return stringValue.EndsWith(UPSERT_SUFFIX) ? (String)Ek.M(stringValue, 0, stringValue.Length - UPSERT_SUFFIX.Length) : stringValue;
      }
    }

    private nHj CreateRowsAffectedResult(int rowsAffected)
    {
      Object sourceRecordSet = new nBB(rowsAffected);

      return sourceRecordSet as nHj;
    }

    /// <summary>
    /// Filter the rows.
    /// </summary>
    private ng<IScriptItem> FilterRows(ng<IScriptItem> c, ERQ e)
    {
      // Rows are only added to a fresh list, so c keeps its contents, and an empty c gives an
      // empty result.
      ng<IScriptItem> returnedRows = new ng<IScriptItem>();
      nS<IScriptItem> getDictionaryEnumerator = (nS<IScriptItem>)c.x();
      try
      {
        while (getDictionaryEnumerator.MoveNext())
        {
          IScriptItem row = (IScriptItem)getDictionaryEnumerator.i;
          // A null condition passes the cast, reaches neither branch of Matches and returns true,
          // so every row is kept.
          if (this.Matches(row, (SqlExpressionNode)e))
          {
            returnedRows.Add(row);
          }
        }
      }
      finally
      {
        if (getDictionaryEnumerator != null)
          ((IDisposable)getDictionaryEnumerator).Dispose();
      }

      return returnedRows;
    }

    /// <summary>
    /// Determine whether the row is qualified with the condition.
    /// <para>Evaluates only AND, OR and comparison expressions.</para>
    /// </summary>
    private bool Matches(IScriptItem c, SqlExpressionNode e)
    {
      if (e is ERB)
      {
        // AND and OR short-circuit, so the right side is not evaluated once the left decides the
        // result. An ERB with any other operator falls through to true.
        ERB binary = (ERB)e;
        if (binary.T() == BooleanOperator.t)
          return this.Matches(c, binary.v()) && this.Matches(c, binary.X());
        if (binary.T() == BooleanOperator.M)
          return this.Matches(c, binary.v()) || this.Matches(c, binary.X());
      }
      else if (e is ERX)
      {
        ERX comparison = (ERX)e;
        // A comparison with an EFR on either side throws instead of matching.
        if (comparison.Q() is EFR || comparison.J() is EFR)
        {
          throw ProviderMessages.T("", "This query expression is not supported.", new object[0]);
        }

        Object I;
        try
        {
          // The right side's value is computed with T(null), and a value that cannot be computed
          // counts as null.
          I = comparison.J() == null ? null : comparison.J().nn().T(null);
        }
        catch (System.Exception)
        {
          I = null;
        }

        String columnName = (String)StringTools.RF(comparison.O(), true);
        Object P = null;
        try
        {
          // A column the row lacks raises ua, which is caught, leaving P null.
          P = c.YY(columnName);
        }
        catch (ua)
        {
        }

        if (null == (String)I)
        {
          return (null == P as String);
        }
        else
        {
          return Ek.p(I as String, (String)P);
        }
      }

      // Any node that is neither ERB nor ERX counts as a match.
      return true;
    }
  }


  /// <summary>
  /// Forwards every cursor call to the nau in m_Cursor.j. The one addition is a check after reading
  /// a null value.
  /// </summary>
  sealed class MemoryResultSet : IResultCursor
  {
    private ResultColumn.g m_Cursor = new ResultColumn.g();

    public MemoryResultSet(nau rows)
    {
      this.m_Cursor.j = rows;
    }

    public bool Previous()
    {
      bool returnValue = m_Cursor.j.Previous();
      return returnValue;
    }

    public bool Next()
    {
      bool returnValue = m_Cursor.j.Next();

      return returnValue;
    }

    public bool Absolute(int row)
    {
      bool returnValue = m_Cursor.j.Absolute(row);

      return returnValue;
    }

    public void Close()
    {
      m_Cursor.j.Close();
    }

    public ColumnDescription[] GetMetadata()
    {
      Object returnVal = m_Cursor.j.GetMetadata();

      return returnVal as ColumnDescription[];
    }

    public object GetValue(int column)
    {
      // Looks up the column's type code with m() and reads through the typed overload, so the null
      // check applies here too.
      object returnValue = m_Cursor.j.GetMetadata()[column];

      return GetValue(column, ((ColumnDescription)returnValue).m());
    }

    public object GetValue(int column, int dataType)
    {
      object retVal = m_Cursor.j.GetValue(column, dataType);

      // A null value is returned only when the current row carries the null marker; otherwise
      // CheckNullValue throws nwd.
      if (null == retVal)
      {
        this.CheckNullValue(column);
      }

      return retVal;
    }

    public int GetColumnCount()
    {
      return m_Cursor.j.GetColumnCount();
    }

    public int GetRowsAffected()
    {
      return m_Cursor.j.GetRowsAffected();
    }

    public void AddNextPageWatcher(IPageWatcher ses)
    {
      m_Cursor.j.AddNextPageWatcher(ses);
    }

    private void CheckNullValue(int column)
    {
      // w() supplies the current row, and the marker key is built from the column's P() name the
      // same way InsertRow builds it.
      IScriptItem k = (IScriptItem)m_Cursor.j.w();
      ColumnDescription[] n = m_Cursor.j.GetMetadata() as ColumnDescription[];
      String a = (String)n[column].P();
      if (k.YY(TwoPartConcatProxy.B<string, string>("null:", a, 'Ǖ', 453)) == null)
      {
        throw new nwd(a);
      }
    }
  }
}
