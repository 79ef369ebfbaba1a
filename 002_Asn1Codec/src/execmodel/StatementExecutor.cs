 /*
  * Runs a compiled statement by building a chain of queried rowsets, one per joined table, and
  * preparing the head of that chain. Visiting the root calls PrepareRowset, which calls
  * OnPrepareStatement to build and initialize the chain and then prepares the head with the
  * compilation result. Visiting any other element returns null. ExecutionHandles holds the data
  * access and compilation result given at construction, plus the rowset built from them, which
  * Result() returns. Limit and offset come from the SELECT statement, and the cache size comes
  * from a connection property or a default.
  */
 using System;
 using System.Collections.Generic;
 using EvdeFen.Sql;


 namespace execmodel
 {
   public class StatementExecutor : StatementVisitor<IQueriedRowset, IDataConnection>
   {
     /// <summary>
     /// Cache size used when the SQLEngineCacheSize property is absent or fails to parse. It is
     /// multiplied by 1000 before use, so the default becomes 150000.
     /// </summary>
     private static int DefaultCacheSize = 150;


     public override IQueriedRowset Result()
     {
       return handles.rowset;
     }
    /// <summary>
    /// Until the root has been visited, rowset is null, so Result() returns null.
    /// </summary>
    private ExecutionHandles handles = new ExecutionHandles();

     internal sealed class ExecutionHandles
     {
         internal ICompilationResult compilation;
         internal IQueriedRowset rowset;
         internal IDataAccessExt dataAccess;
         internal ExecutionHandles() { }
     }
    internal StatementExecutor(IDataConnection connection, IDataAccessExt dataAccess, ICompilationResult compilationResult) : base(connection)
    {
      this.handles.dataAccess = dataAccess;
      this.handles.compilation = compilationResult;
    }
    private IQueriedRowset PrepareRowset(Statement<IDataConnection> statement, IDataConnection connection)
    {
      try {
        // The rowset is stored in the handles before Prepare runs, so Result() returns it once
        // this method is done.
        this.handles.rowset = OnPrepareStatement(statement, connection);

        handles.rowset.Prepare(handles.compilation, 0, null);

        return handles.rowset;

      } catch (Exception ex) {
        throw ex;
      }
    }

    private void InitializeRowset(IQueriedRowset queriedRowset, Statement<IDataConnection> statement, IDataConnection connection)
    {
      int limit = GetLimit(statement);

      int offset = GetOffset(statement);

      int mRcursiveCaching = StatementExecutor.RecursiveCaching;

      int num = StatementExecutor.DefaultCacheSize;

      IComparable<string> connectionProperty = connection.GetConnectionProperty("SQLEngineCacheSize");
      // When the property is absent, the default cache size stays in place.
      if ((string)connectionProperty != null) {
        try {
          // If parsing fails, the exception is logged when a logger is available and the default
          // value is kept.
          num = Asn1Codec.IntParser.A<string>((string)connectionProperty, '͘', 871);
        } catch (Exception ex) {
          Exception ex2 = ex;
          if (QueryContext.IsLoggerAvailable()) {
            QueryContext.Logout(string.Concat(new string[] {
              "Wrong connection property value: ",
              (string)connectionProperty,
              "[",
              Asn1Codec.OperationDispatcher.GetExceptionMessage<Exception>(ex2, '+', 4),
              "]"
            }), 2);
          }
        }
      }

      // Zero and negative values are raised to 1, so the cache is at least 1000 after scaling. For
      // example, a property value of 0 gives 1000, and 150 gives 150000.
      if (num < 1) {
        num = 1;
      }
      num *= 1000;
      // Limit, offset, the recursive caching value and the scaled cache size are applied only to
      // the head rowset.
      queriedRowset.Initialize(limit, offset, mRcursiveCaching, num);
    }
    protected virtual IQueriedRowset OnPrepareStatement(Statement<IDataConnection> statement, IDataConnection connection)
    {
      // The compilation supplies the tables in join order. Index 0 is read without a check, so the
      // list must hold at least one table. The first table becomes the head rowset with no join
      // type.
      IList<SqlTable> list = (IList<SqlTable>)this.handles.compilation.JoinedTables(0);

      ISqlElement sqlElement = list[0];

      // Each table's rowset is created with the join type stored on the table before it. With
      // tables A, B and C, B uses A's join and C uses B's join.
      SqlJoin join = ((SqlTable)sqlElement).GetJoin();

      IQueriedRowset queriedRowset = ExtractQueriedRowset(statement.GetSqlStatement(), (SqlTable)(object)sqlElement, JoinType.NONE);

      IQueriedRowset current = queriedRowset;

      for (int i = 1; i < list.Count; i++) {
        ISqlElement sqlElement2 = list[i];

        IQueriedRowset queriedRowset2 = ExtractQueriedRowset(statement.GetSqlStatement(), (SqlTable)(object)sqlElement2, join.GetJoinType());

        // Each new rowset is attached to the previous one, so the chain runs from the head through
        // every table in list order.
        current.JoinRowset(queriedRowset2);

        current = queriedRowset2;

        join = ((SqlTable)sqlElement2).GetJoin();
      }

      // Only the head is initialized, and it is also the rowset returned and later prepared.
      InitializeRowset(queriedRowset, statement, connection);

      IQueriedRowset result = queriedRowset;

      return result;
    }
    /// <summary>
    /// The statement is cast to SqlSelectStatement, so these limit and offset hooks expect a
    /// SELECT. Subclasses may override them.
    /// </summary>
    protected virtual int GetLimit(Statement<IDataConnection> statement)
    {
      SqlSelectStatement sqlSelectStatement = (SqlSelectStatement)statement.GetSqlStatement();

      int limit = sqlSelectStatement.GetLimit();

      return limit;
    }
    protected virtual int GetOffset(Statement<IDataConnection> statement)
    {
      SqlSelectStatement sqlSelectStatement = (SqlSelectStatement)statement.GetSqlStatement();

      int offset = sqlSelectStatement.GetOffset();

      return offset;
    }
    private IQueriedRowset ExtractQueriedRowset(SqlStatement sql, SqlTable table, JoinType join)
    {
      IQueriedRowset queriedRowset = this.handles.dataAccess.InstantiateQueriedRowset(sql, table, join);

      IQueriedRowset result = queriedRowset;

      return result;
    }
    protected override IQueriedRowset OnVisitStatementRoot(Statement<IDataConnection> statement, IDataConnection connection)
    {
      return PrepareRowset(statement, connection);
    }
    protected override IQueriedRowset OnVisitStatementElement(IElement<IDataConnection> element, IDataConnection statementParameter)
    {
      object obj = null;
      // Non-root elements produce no rowset; only the root visit builds one.
      return obj as IQueriedRowset;
    }
    protected override void OnInit(IDataConnection p)
    {
    }
    /// <summary>
    /// Passed to Initialize as the recursive caching setting of the head rowset.
    /// </summary>
    private static int RecursiveCaching = 10;
    }
 }
