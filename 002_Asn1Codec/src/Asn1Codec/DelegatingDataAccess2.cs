using System;
using System.Collections;
using System.Data;
using MelmeTro;
using EvdeFen.Sql;

namespace Asn1Codec {
  /// <summary>
  /// DataAccess for processing queries locally without the aid of an actual provider. No queries are actually
  /// forwarded to a data source; metadata and transaction requests are passed on to the internal provider, if any.
  /// </summary>
  public class DelegatingDataAccess2 : IDataAccess, IDataNode {
    public const string LastResultInfoKey = "LastResultInfo";
    public const string SuccessKey = "Success";
    public const string ErrorStatusCodeKey = "ErrorStatusCode";
    public const string ErrorMessageKey = "ErrorMessage";
    public const string ErrorDescriptionKey = "ErrorDescription";
    public const string InsertKeyword = "@INSERT";
    public const string UpdateKeyword = "@UPDATE";
    public const string DeleteKeyword = "@DELETE";
    public const string UpsertKeyword = "@UPSERT";
    public const int UnsetIndex = -100;

    /// <summary>
    /// The internal data connection. It's what connects to the external data source.
    /// </summary>
    private ApiServerConnectionBase connection;
    /// <summary>
    /// The internal connection used to process any data. Any metadata requests are forwarded as such.
    /// </summary>
    private IDataAccess next;
    /// <summary>
    /// The parent of this instance.
    /// </summary>
    private IDataNode parent;
    /// <summary>
    /// The internal data structure.
    /// </summary>
    private RecordListenerBase2.HandlerTable store;

    /// <summary>
    /// Creates the internal data structure and sets the internal provider.
    /// </summary>
    public DelegatingDataAccess2 (IDataAccess source) {
      // The store starts empty. Tables exist only after CREATE TABLE or a first INSERT, and live
      // only as long as this instance.
      this.store = new RecordListenerBase2.HandlerTable();
      this.store.handlers = new TypedHashtable<string, ResultTable>();
      next = source;
    }

    public void SetParent(IDataNode parent) {
      this.parent = parent;
    }

    public IDataNode GetParent() {
      return parent;
    }

    /// <summary>
    /// Returns the internal connection's settings.
    /// </summary>
    public DbOption GetDbOption() {
      // Requires SetConnection to have been called first. The "as" cast yields null if the
      // connection's option object is not a DbOption.
      return connection.GetDbOption() as DbOption;
    }

    /// <summary>
    /// Sets the internal provider's connection
    /// </summary>
    public void SetConnection(IDataConnection c) {
      connection = (ApiServerConnectionBase)c;
    }

    /// <summary>
    /// Proxies the internal provider's auto-commit.
    /// </summary>
    public bool GetAutoCommit() {
      // With no internal provider, auto-commit reads as on and isolation level as 0. The setters
      // and transaction calls then do nothing.
      return next != null ? next.GetAutoCommit() : true;
    }


    /// <summary>
    /// Proxies the internal provider's auto-commit.
    /// </summary>
    public void SetAutoCommit(bool autoCommit) {
      if (next != null)
        next.SetAutoCommit(autoCommit);
    }


    /// <summary>
    /// Proxies the internal provider's BeginTransaction method.
    /// </summary>
    public void BeginTransaction() {
      if (next != null)
        next.BeginTransaction();
    }

    /// <summary>
    /// Proxies the internal provider's CommitTransaction.
    /// </summary>
    public void CommitTransaction() {
      if (next != null)
        next.CommitTransaction();
    }


    /// <summary>
    /// Proxies the internal provider's RollbackTransaction.
    /// </summary>
    public void RollbackTransaction() {
      if (next != null)
        next.RollbackTransaction();
    }

    /// <summary>
    /// Proxies the internal provider's isolation level.
    /// </summary>
    public int GetIsolationLevel() {
      return next != null ? next.GetIsolationLevel() : 0;
    }


    /// <summary>
    /// Proxies the internal provider's isolation level.
    /// </summary>
    public void SetIsolationLevel(int i) {
      if (next != null)
        next.SetIsolationLevel(i);
    }

    /// <summary>
    /// Does nothing.
    /// </summary>
    public void Reset() {
    }

    /// <summary>
    /// Returns the provider's catalogs.
    /// </summary>
    public string[] GetCatalogs() {
      return next != null ? next.GetCatalogs() : new string[] { };
    }

    /// <summary>
    /// Returns the provider's schema information.
    /// </summary>
    public SchemaInfo[] GetSchemas(string c) {
      return next != null ? next.GetSchemas(c) : new SchemaInfo[0];
    }

    /// <summary>
    /// Returns the provider's table information.
    /// </summary>
    public TableInfo[] GetTables(string c, string s, string t) {
      return next != null ? next.GetTables(c, s, t) : new TableInfo[0];
    }

    /// <summary>
    /// Returns the provider's view information.
    /// </summary>
    public TableInfo[] GetViews(string c, string s, string t) {
      return next != null ? next.GetViews(c, s, t) : new TableInfo[0];
    }

    /// <summary>
    /// Returns column information on a table held in the internal data store. If unknown, an empty array is returned.
    /// </summary>
    public ColumnInfo[] GetColumns(string c, string s, string t) {
      // Column metadata comes only from the local store, never from the internal provider. This
      // keeps it consistent with what Select returns.
      ResultTable e = GetTable(t, false);
      return e == null ? new ColumnInfo[0] : e.GetColumns();
    }

    /// <summary>
    /// Returns index information on a particular table known to the provider.
    /// </summary>
    public IndexInfo[] GetIndexes(string c, string s, string t) {
      return next != null ? next.GetIndexes(c, s, t) : new IndexInfo[0];
    }

    /// <summary>
    /// Returns stored procedure information, if any are known to the provider.
    /// </summary>
    public SpInfo[] GetProcedures(string c, string s, string t) {
      return next != null ? next.GetProcedures(c, s, t) : new SpInfo[0];
    }

    /// <summary>
    /// Returns stored procedure parameter information, if any are known to the provider.
    /// </summary>
    public SpParameterInfo[] GetProcedureParameters(string c, string s, string t) {
      return next != null ? next.GetProcedureParameters(c, s, t) : new SpParameterInfo[0];
    }

    /// <summary>
    /// Prepares a SQLQuery to be executed by the internal provider.
    /// </summary>
    public IResultSet PrepareQuery(SQLQuery c) {
      // Returns null when there is no internal provider.
      return next != null ? next.PrepareQuery(c) : null;
    }

    /// <summary>
    /// Executes a SQLQuery and returns an IResultSet, an interface for data returned. Since no real I/O is done to any external source the implementation is trivial.
    /// </summary>
    public IResultSet ExecuteQuery(SQLQuery c, QueryParameterCollection d, int e) {
      SqlParser f = c.GetQuery();
      // Rows-affected count reported for anything other than SELECT. Only INSERT changes it, so
      // CREATE TABLE, DROP and any unrecognised statement report 0.
      int g = 0;
      // SELECT is checked first and returns its rows directly, never a rows-affected result.
      if (f.GetSelect() != null)
        return Select(f);
      else if (f.GetInsert() != null)
        g = Insert(f.GetInsert(), e);
      else if (f.GetCreateTable() != null) {
        CreateTable(f.GetCreateTable());
      }
      else if (f.GetDrop() != null) {
        DropTable(f.GetDrop());
      }
      return CreateRowsAffected(g);
    }

    /// <summary>
    /// Does nothing.
    /// </summary>
    public void TestConnection() {
    }

    /// <summary>
    /// Does nothing.
    /// </summary>
    public void Connect() {
    }

    /// <summary>
    /// Does nothing.
    /// </summary>
    public void Disconnect() {
    }

    /// <summary>
    /// Returns the internal data connection if set.
    /// </summary>
    public IDataAccess GetNext() {
      return next;
    }

    /// <summary>
    /// Resets the data store.
    /// </summary>
    public void ResetCache() {
      // Discards all tables at once by swapping in a new map rather than clearing the old one.
      store.handlers = new TypedHashtable<string, ResultTable>();
    }

    /// <summary>
    /// Adds the table to the internal data structure.
    /// </summary>
    private void AddTable(ResultTable table) {
      // SyncRoot is static, so this lock is shared by every instance of this class, not just this
      // one.
      lock (SyncRoot) {
        string key = MelmeTro.includes.infoModal_rst.GetPathPart(table.GetName(), 845, 890);
        store.handlers.Put(key, table);
      }
    }

    /// <summary>
    /// Finds all columns and the table name of a CREATE TABLE statement and passes them along to AddTable.
    /// </summary>
    private void CreateTable(SqlCreateTableStatement statement) {
      SqlTable sSqlTable = statement.GetTable();
      string tableKey = MelmeTro.includes.infoModal_rst.GetPathPart(sSqlTable.GetName(), 464, 487);
      // With IF NOT EXISTS the statement does not throw. It returns and leaves the existing
      // table as it is.
      if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(store.handlers, tableKey, 876, 851)) {
        if (!statement.GetCreateIfNotExists()) {
          throw ErrorFactory2.CreateException("ExecuteException", "The table [{0}] already exists.",
            new object[] { sSqlTable.GetName() });
        }
        return;
      }

      TypedList<ColumnInfo> columns = new TypedList<ColumnInfo>();
      // Ordinals are zero-based, following the order of the column definitions.
      int ordinal = 0;
      foreach (SqlColumnDefinition sSqlColumnDefinition in statement.GetColumnDefinitions()) {
        columns.Add(SqlMetadataHelper.CreateColumnInfoFull(null, null, sSqlTable.GetName(), sSqlColumnDefinition.ColumnName,
          sSqlColumnDefinition.ColumnSize, ordinal++, sSqlColumnDefinition.GetDataTypeAsMIRORELType(),
          sSqlColumnDefinition.IsKey, false, sSqlColumnDefinition.IsNullable ? "true" : "false",
          "", "", sSqlColumnDefinition.Scale, false, "false", false));
      }

      // The table is created with its declared columns and no rows. Later inserts may still add
      // columns not declared here.
      AddTable(new ResultTable(sSqlTable.GetName(), columns, new TypedList<MIRORELItem>()));
    }

    /// <summary>
    /// Removes any existing tables from the internal data store.
    /// </summary>
    private void DropTable(SqlDropStatement statement) {
      SqlTable table = statement.GetTable();

      lock (SyncRoot) {
        string key = MelmeTro.includes.infoModal_rst.GetPathPart(table.GetName(), 824, 783);
        // Dropping a table that is not in the store is silently accepted.
        if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(store.handlers, key, 5, 58)) {
          store.handlers.RemoveAndReturn(key);
        }
      }
    } //END DROP PROCESS

    /// <summary>
    /// Processes a user SELECT query. The table name from:
    /// 
    /// SELECT * FROM Customer
    /// 
    /// is used as the key to the table in the internal data store, and the stored rows are filtered by the criteria.
    /// </summary>
    private IResultSet Select(SqlParser statement) {
      SqlStatement select = statement.GetSelect();
      string tableName = ((SqlQueryStatement)select).GetTableName();

      TypedList<MIRORELItem> list = new TypedList<MIRORELItem>();
      ColumnInfo[] columns = null;

      lock (SyncRoot) {
        // A missing table is not an error. The SELECT then runs over no rows and no columns.
        ResultTable value = GetTable(tableName, false);
        if (value != null) {
          // GetRows returns a copy of the row list. Filtering outside the lock therefore never
          // sees rows added concurrently, though the row objects themselves are shared.
          list = value.GetRows();
          columns = value.GetColumns();
        }
      }

      if (columns == null) {
        columns = new ColumnInfo[0];
      }

      //WHERE CLAUSE
      list = Filter(list, ((SqlQueryStatement)select).GetCriteria());
      TypedHashtable<string, ColumnInfoCollection> columnMap = new TypedHashtable<string, ColumnInfoCollection>();
      // The map is keyed the same way as the store, so the resolver finds the table's columns
      // under the name used in the query.
      columnMap.Put(MelmeTro.includes.infoModal_rst.GetPathPart(tableName, 1012, 963), new ColumnInfoCollection(columns));
      FormulaRegistry filterQuery = new FormulaRegistry(connection);
      filterQuery.ResolveParser(statement, columnMap);
      SqlParser filteredStatement = AsteriskExpander.ExpandParser(statement, columnMap, null);
      ColumnMetadataResolver visitor = new ColumnMetadataResolver(connection, filterQuery, null, null, ((SqlQueryStatement)select).GetTableName(), columnMap);
      filteredStatement.GetSelect().Accept(visitor);

      return new ResultSetAdapter(new PagedResultSet(list, filteredStatement.GetSelect(), connection, null));
    }

    /// <summary>
    /// Processes an INSERT statement and adds the row to the table in the internal data store.
    /// </summary>
    private int Insert(SqlInsertStatement statement, int arrayBatchSize) {
      string tableName = statement.GetTable().GetName();

      MIRORELItem param = RowFactory.CreateItem();
      TypedList<string> attrs = new TypedList<string>();
      ColumnInfoCollection columns = new ColumnInfoCollection();
      try {
        string sTableName = SqlMetadataHelper.StripTableMarkers(tableName);
        string key = StripOperationSuffix(sTableName);
        // Stored column metadata is used only when arrayBatchSize equals UnsetIndex and the table
        // already exists locally. Otherwise the columns are looked up through the connection under
        // the name without its operation suffix.
        if (arrayBatchSize == UnsetIndex && MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(store.handlers, MelmeTro.includes.infoModal_rst.GetPathPart(sTableName, 140, 187), 185, 134)) {
          columns = new ColumnInfoCollection(store.handlers.Get2(MelmeTro.includes.infoModal_rst.GetPathPart(sTableName, 727, 736)).GetColumns());
        } else {
          columns = ParameterBinder.GetTableColumns(connection, statement.GetTable().GetCatalog(), statement.GetTable().GetSchema(), key);
        }
      } catch (Exception) {
      }

      SqlValueConverter formatter = connection.GetSqlDialect();
      SqlValueConverter converter = connection.GetSqlEngine();

      foreach (SqlColumn column in statement.GetColumns()) {
        // Default used when the column is not found: data type 16 with size 2000. That type is not
        // in the numeric list below, so its value is stored as plain text.
        ColumnInfo columnMetadata = new ColumnInfo(column.GetColumnName(), 16, 2000);
        try {
          columnMetadata = columns.ColumnByName(column.GetColumnName());
        } catch (Exception) {
        }

        SqlValue value = column.EvaluateValue();
        string newColumn = StringUtil.Unquote(column.GetColumnName(), true);
        // A NULL is stored as a "null:<column>" marker with the value "true", and no value
        // attribute. ResultSetAdapter.CheckNull relies on this marker to tell a real NULL from a
        // missing column.
        if (SqlValueType.NULL == value.GetValueType()) {
          param.SetAttr("null:" + newColumn, "true");
          attrs.Add(newColumn);
          continue;
        }
        string stringValue;
        // For these data types, string input is converted and re-formatted, so stored numbers
        // share one textual form.
        if (7 == columnMetadata.GetDataType() || 8 == columnMetadata.GetDataType() || 15 == columnMetadata.GetDataType()
          || 6 == columnMetadata.GetDataType() || 5 == columnMetadata.GetDataType()) {
          //These are numeric datatypes
          Object objValue = value.GetOriginalValue();
          if (objValue is string) {
            string sValue = (string)objValue;
            stringValue = sValue;
            // An empty string skips conversion and is stored as is.
            if (sValue.Length > 0) {
              object converted = converter.ConvertValue(sValue, columnMetadata.GetDataType(),
                columnMetadata.GetScale());
              stringValue = formatter.FormatAsString(converted);
            }
          }
          else {
            stringValue = formatter.FormatAsString(objValue);
          }
        }
        else {
          stringValue = value.GetValueAsString(null);
        }
        param.SetAttr(newColumn, stringValue);
        attrs.Add(newColumn);
      }
      // The table is created on first insert if needed. Creation, column registration and the row
      // add happen under one lock, so a concurrent Select never sees the row without its columns.
      lock (SyncRoot) {
        var data = GetTable(tableName, true);
        data.AddColumnNames(attrs);
        data.AddRow(param);
      }

      // Always reports exactly one row, whatever arrayBatchSize is.
      return 1;
    }

    /// <summary>
    /// Internal method for using the internal data structure to retrieve a table.
    /// </summary>
    private ResultTable GetTable(string tableName, bool create) {
      // Every store access derives its key through GetPathPart, so names must go through it before
      // they are used with store.handlers.
      string key = MelmeTro.includes.infoModal_rst.GetPathPart(tableName, 162, 149);
      if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(store.handlers, key, 380, 323)) {
        return store.handlers.Get2(key);
      } else if (create) {
        // A table created here has no column metadata. Its columns come from AddColumnNames on
        // each insert.
        ResultTable sdt = new ResultTable(tableName, null, new TypedList<MIRORELItem>());
        store.handlers.Put(key, sdt);
        return sdt;
      } else
        return null;
    }

    /// <summary>
    /// Strips the operation suffix, if any, from the id.
    /// </summary>
    private string StripOperationSuffix(string id) {
      // Only one suffix is removed, so "Account@INSERT" becomes "Account". An id without one of
      // the four suffixes is returned unchanged.
      if (id.EndsWith(DelegatingDataAccess2.InsertKeyword)) {
          return id.Substring(0, id.Length - DelegatingDataAccess2.InsertKeyword.Length);
      } else if (id.EndsWith(DelegatingDataAccess2.UpdateKeyword))
          return id.Substring(0, id.Length - DelegatingDataAccess2.UpdateKeyword.Length);
      else if (id.EndsWith(DelegatingDataAccess2.DeleteKeyword))
          return id.Substring(0, id.Length - DelegatingDataAccess2.DeleteKeyword.Length);
      else if (id.EndsWith(DelegatingDataAccess2.UpsertKeyword))
          return id.Substring(0, id.Length - DelegatingDataAccess2.UpsertKeyword.Length);
      else
          return id;
    }

    /// <summary>
    /// Returns a resultset containing information on the rows affected by an operation.
    /// </summary>
    private ResultSetBase CreateRowsAffected(int count) {
      return new EmptyResultSet(count);
    }

    /// <summary>
    /// Returns the items that satisfy the condition.
    /// </summary>
    private TypedList<MIRORELItem> Filter(TypedList<MIRORELItem> list, SqlConditionNode condition) {
      TypedList<MIRORELItem> result = new TypedList<MIRORELItem>();
      using (TypedEnumerator<MIRORELItem> items = list.GetTypedEnumerator()) {
        while (items.MoveNext()) {
          MIRORELItem param = items.Current;
          // A null condition is not an SqlExpression, so Matches returns true and every row is
          // kept.
          if (Matches(param, (SqlExpression)condition))
            result.Add(param);
        }
      }
      return result;
    }

    /// <summary>
    /// Returns a boolean value after evaluating a SQL condition against an attribute on the MIRORELItem.
    /// </summary>
    private bool Matches(MIRORELItem item, SqlExpression expression) {
      if (expression is SqlCondition) {
        // Only AND and OR nodes are evaluated recursively. Any other logical operator, and any
        // other expression type, counts as a match.
        if (((SqlCondition)expression).GetLogicOp() == SqlLogicalOperator.And) {
          return Matches(item, ((SqlCondition)expression).GetLeft())
            && Matches(item, ((SqlCondition)expression).GetRight());
        }
        else if (((SqlCondition)expression).GetLogicOp() ==
        SqlLogicalOperator.Or) {
          return Matches(item, ((SqlCondition)expression).GetLeft())
            || Matches(item, ((SqlCondition)expression).GetRight());
        }
      }
      else if (expression is SqlCriteria) {
        SqlCriteria criteria = (SqlCriteria)expression;
        // Formula columns on either side cannot be evaluated against stored attributes, so such
        // queries are rejected.
        if (criteria.GetLeft() is SqlFormulaColumn || criteria.GetRight() is SqlFormulaColumn) {
          throw ErrorFactory2.CreateException("", "This query expression is not supported.", new object[0]);
        }
        string value = null;
        try {
          // Only the right side is evaluated. The operator is not consulted, and every criterion
          // is treated as equality.
          value = criteria.GetRight() == null ? null : criteria.GetRight().Evaluate().GetValueAsString(null);
        }
        catch (Exception) {
          value = null;
        }
        string id = StringUtil.Unquote(criteria.GetResolvedLeftName(), true);
        Object val = null;
        try {
          val = item.GetAttr(id);
        }
        catch (MIRORELException) {
        }
        // A right side that is null or fails to evaluate matches rows whose attribute is absent or
        // not a string.
        if (value == null) {
          return val as string == null;
        }
        else
          return ByteConverter.EqualsOrdinalIgnoreCase(value, (String)val);
      }
      return true;
    }

    /// <summary>
    /// Static, so one lock guards the tables of all instances.
    /// </summary>
    private static Object SyncRoot = new Object();
  } //END DATAACCESS

  /// <summary>
  /// Data structure for managing a data store.
  /// </summary>
  sealed class ResultTable {
    private string name;

    private TypedList<MIRORELItem> rows;

    private RollingFileStream.FileState state = new RollingFileStream.FileState();

    public ResultTable(string name, TypedList<ColumnInfo> columns, TypedList<MIRORELItem> list) {
      this.name = name;

      // Null columns leave Payload null. GetColumns then derives names from the first row until
      // AddColumnNames creates a collection.
      if (columns != null) {
        this.state.Payload = new ColumnInfoCollection(columns.ToArray());
      } else {
        this.state.Payload = null;
      }

      this.rows = list;
    }

    /// <summary>
    /// Adds any column names not yet known to the table's column metadata.
    /// </summary>
    public void AddColumnNames(TypedList<string> keyNames) {
      if (keyNames != null) {
        if (state.Payload == null) {
          this.state.Payload = new ColumnInfoCollection();
        }

        bool altered = false;
        using (TypedEnumerator<string> names = keyNames.GetTypedEnumerator()) {
          while (names.MoveNext()) {
            string sName = names.Current;
            // Names already present are skipped, so repeated inserts never duplicate columns.
            if (!state.Payload.ContainsKey(sName)) {
              state.Payload.Add2(new ColumnInfo(sName, sName));
              altered = true;
            }
          }
        }
        // The name index is cleared only when something was added, so lookups see the new columns.
        if (altered) {
          state.Payload.ClearIndex();
        }
      }
    }

    public string GetName() {
      return this.name;
    }

    public ColumnInfo[] GetColumns() {
      var array = new TypedList<ColumnInfo>();

      // Declared or accumulated metadata takes precedence. Only a table with no metadata falls
      // back to the first row's attribute names, and with no rows it returns an empty array.
      if (state.Payload != null) {
        return (ColumnInfo[])state.Payload.GetItemList();
      }
      else if (this.rows.GetCount() > 0) {
        string[] attributes = this.rows.Get(0).ListAttrs();

        foreach (string header in attributes) {
          ColumnInfo dataColumn = new ColumnInfo(header, header);
          array.Add(dataColumn);
        }
      }

      return array.ToArrayOf(typeof(ColumnInfo));
    }

    public TypedList<MIRORELItem> GetRows() {
      // A copy is returned, so callers may iterate while other threads add rows.
      var array = new TypedList<MIRORELItem>();

      using (TypedEnumerator<MIRORELItem> items = this.rows.GetTypedEnumerator()) {
        while (items.MoveNext()) {
          array.Add(items.Current);
        }
      }

      return array;
    }

    public void AddRow(MIRORELItem item) {
      this.rows.Add(item);
    }

  } //END Table

  /// <summary>
  /// Simple implementation of a data stream over the rows of a table.
  /// </summary>
  sealed partial class ResultSetAdapter : IResultSet {
    private PagedResultSet results;

    public ResultSetAdapter(PagedResultSet children) {
      results = children;
    }

    public bool Previous() {
      return results.Previous();
    }

    public bool Next() {
      return results.Next();
    }

    public bool Absolute(int pos) {
      return results.Absolute(pos);
    }

    public void Close() {
      results.Close();
    }

    public ColumnInfo[] GetMetadata() {
      return results.GetMetadata();
    }

    public object GetValue(int column) {
      ColumnInfo thisColumn = results.GetMetadata()[column];
      return GetValue(column, thisColumn.GetDataType());
    }

    public object GetValue(int column, int suggested) {
      object value = results.GetValue(column, suggested);
      // A null value is accepted only when the row carries the "null:" marker written by Insert.
      // Otherwise the column is reported through ColumnException.
      if (value == null) {
        CheckNull(column);
      }
      return value;
    }

    public int GetColumnCount() {
      return results.GetColumnCount();
    }

    public int GetRowsAffected() {
      return results.GetRowsAffected();
    }

    public void AddNextPageWatcher(INextPageWatcher nextPageWatcher) {
      results.AddNextPageWatcher(nextPageWatcher);
    }

    private void CheckNull(int column) {
      MIRORELItem param = results.GetCurrentItem();
      ColumnInfo[] metadata = results.GetMetadata();
      ColumnInfo thisColumn = metadata[column];
      string columnName = thisColumn.GetColumnName();

      if (param.GetAttr("null:" + columnName) == null) {
        throw new ColumnException(columnName);
      }
    }

  }
}
