/*
 * Forwards each IDataAccess call to the next node in a chain and keeps a parent link for IDataNode
 * navigation. Subclasses override single methods to intercept a call and can call the base method
 * to pass it on. When no next node is set, void calls do nothing and queries fall back to fixed
 * defaults: null for the option and result sets, true for auto-commit, 0 for the isolation level,
 * and new empty arrays for metadata lookups. The parent link is only stored and returned; nothing
 * here walks it.
 */
using EvdeFen.Sql;


namespace EvdeFen.Sql {
  /// <summary>
  /// ProxyIDataAccess is an abstract class that are capable of redirecting all IDataAccess functions to the object referred to by the next node.
  /// You can override all or part of the functionality in the inherited class.
  /// </summary>
  public abstract class ProxyIDataAccess : global::EvdeFen.Sql.IDataAccess, global::EvdeFen.Sql.IDataNode {

    /// <summary>
    /// Next node in the chain; it may be null, and every forwarding method checks it before
    /// calling.
    /// </summary>
    protected global::EvdeFen.Sql.IDataAccess _next = null;
    /// <summary>
    /// Parent link, set only through SetParent; the constructor leaves it null.
    /// </summary>
    protected global::EvdeFen.Sql.IDataNode _parent = null;

    public ProxyIDataAccess(IDataAccess next) {
      this._next = next;
    }

    #region "Functions Below can be Override at any time."

    public virtual DbOption GetDbOption() {
      DbOption iValue = null;
      if(_next != null)
        iValue = this._next.GetDbOption();
      return iValue;
    }

    public virtual void SetConnection(IDataConnection connection) {
      if(_next != null)
        this._next.SetConnection(connection);
    }

    public virtual bool GetAutoCommit() {
      // Auto-commit defaults to true when there is no next node, so a bare proxy reports
      // auto-commit mode.
      bool status = true;
      if(_next != null)
        status = this._next.GetAutoCommit();
      return status;
    }

    public virtual void SetAutoCommit(bool commitOption) {
      if(_next != null)
        this._next.SetAutoCommit(commitOption);
    }

    /// <summary>
    /// Transaction calls are forwarded as is; without a next node they return silently, so begin,
    /// commit and rollback have no effect.
    /// </summary>
    public virtual void BeginTransaction() {
      if(_next != null)
        this._next.BeginTransaction();
    }

    public virtual void CommitTransaction() {
      if(_next != null)
        this._next.CommitTransaction();
    }

    public virtual void RollbackTransaction() {
      if(_next != null)
        this._next.RollbackTransaction();
    }

    public virtual int GetIsolationLevel() {
      int status = 0;
      if(_next != null)
        status = this._next.GetIsolationLevel();
      return status;
    }

    public virtual void SetIsolationLevel(int level) {
      if(_next != null)
        this._next.SetIsolationLevel(level);
    }

    public virtual string[] GetCatalogs() {
      // A new empty array is returned when there is no next node; when there is one, its result is
      // returned as is, including null.
      string[] value = new string[0];
      if(_next != null)
        value = this._next.GetCatalogs();
      return value;
    }

    public virtual global::EvdeFen.Sql.SchemaInfo[] GetSchemas(string catalog) {
      global::EvdeFen.Sql.SchemaInfo[] value = new SchemaInfo[0];
      if(_next != null)
        value = this._next.GetSchemas(catalog);
      return value;
    }

    public virtual global::EvdeFen.Sql.TableInfo[] GetTables(string catalog, string schema, string table) {
      global::EvdeFen.Sql.TableInfo[] value = new global::EvdeFen.Sql.TableInfo[0];
      if(_next != null)
        value = this._next.GetTables(catalog, schema, table);
      return value;
    }

    public virtual global::EvdeFen.Sql.TableInfo[] GetViews(string catalog, string schema, string view) {
      global::EvdeFen.Sql.TableInfo[] value = new global::EvdeFen.Sql.TableInfo[0];
      if (_next != null)
        value = this._next.GetViews(catalog, schema, view);
      return value;
    }

    public virtual global::EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table) {
      global::EvdeFen.Sql.ColumnInfo[] value = new global::EvdeFen.Sql.ColumnInfo[0];
      if(_next != null)
        value = this._next.GetColumns(catalog, schema, table);
      return value;
    }

    public virtual global::EvdeFen.Sql.IndexInfo[] GetIndexes(string catalog, string schema, string table) {
      global::EvdeFen.Sql.IndexInfo[] value = new global::EvdeFen.Sql.IndexInfo[0];
      if(_next != null)
        value = this._next.GetIndexes(catalog, schema, table);
      return value;
    }

    public virtual SpInfo[] GetProcedures(string catalog, string schema, string procedure) {
      SpInfo[] value = new SpInfo[0];
      if(_next != null)
        value = this._next.GetProcedures(catalog, schema, procedure);
      return value;
    }

    public virtual SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure) {
      SpParameterInfo[] value = new SpParameterInfo[0];
      if(_next != null)
        value = this._next.GetProcedureParameters(catalog, schema, procedure);
      return value;
    }

    public virtual global::EvdeFen.Sql.IResultSet PrepareQuery(global::EvdeFen.Sql.SQLQuery sqlQuery) {
      global::EvdeFen.Sql.IResultSet iValue = null;
      if(_next != null)
        iValue = this._next.PrepareQuery(sqlQuery);
      return iValue;
    }
    /// <summary>
    /// Parameters and the behavior flag pass through unchanged; without a next node the result is
    /// null, so callers must handle a missing result set.
    /// </summary>
    public virtual global::EvdeFen.Sql.IResultSet ExecuteQuery(global::EvdeFen.Sql.SQLQuery sqlQuery, global::EvdeFen.Sql.QueryParameterCollection commandParameters, int behavior) {
      global::EvdeFen.Sql.IResultSet iValue = null;
      if(_next != null)
        iValue = this._next.ExecuteQuery(sqlQuery, commandParameters, behavior);
      return iValue;
    }

    public virtual void TestConnection() {
      if (_next != null)
        this._next.TestConnection();
    }

    public virtual void Connect() {
      if(_next != null)
        this._next.Connect();
    }

    public virtual void Disconnect() {
      if(_next != null)
        this._next.Disconnect();
    }

    #endregion

    #region IDataNode Members

    /// <summary>
    /// Returns the node given to the constructor; this class offers no setter for it.
    /// </summary>
    public virtual global::EvdeFen.Sql.IDataAccess GetNext() {
      global::EvdeFen.Sql.IDataAccess value = _next;
      return value;
    }

    /// <summary>
    /// Only stores the link; it neither registers this node with the parent nor touches _next.
    /// </summary>
    public virtual void SetParent(global::EvdeFen.Sql.IDataNode parent) {
      _parent = parent;
    }

    public virtual global::EvdeFen.Sql.IDataNode GetParent() {
      global::EvdeFen.Sql.IDataNode value = _parent;
      return value;
    }

    #endregion

  }
}
