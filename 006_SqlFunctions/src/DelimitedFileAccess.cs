/*
 * Writes delimited text output: a CREATE TABLE produces a header line of column names, and a
 * prepared INSERT produces a line of parameter values. Connect deletes any existing target file,
 * opens an appending UTF-8 writer and settles the delimiter. ExecuteQuery writes through that
 * writer, and Disconnect closes it. Transaction, catalog and procedure calls go to the next layer
 * when one exists, with defaults otherwise. A single static lock guards file deletion and every
 * writer operation across all instances.
 */
using System;
using System.IO;
using System.Text;
using EvdeFen.Sql;

namespace SqlFunctions
{
  internal class DelimitedFileAccess : IDataAccess, IDataNode
  {
    // Internal static lock object for the output CSV file.
    static object fileLock = new Object();

    public DelimitedFileAccess(IDataAccess next) {
      this.next = next;
    }

    // Engine API implementation

    public DbOption GetDbOption() {
      return connection.GetDbOption();
    }

    public void SetParent(IDataNode parent) {
      this.parent = parent;
    }

    public IDataNode GetParent() {
      return parent;
    }

    public void SetConnection(IDataConnection connection) {
      this.connection = (CacheDataConnection)connection;
    }

    public bool GetAutoCommit() {
      if (next != null) {
        return next.GetAutoCommit();
      }
      return true;
    }

    public void SetAutoCommit(bool autocommit) {
      if (next != null) {
        next.SetAutoCommit(autocommit);
      }
    }

    public void BeginTransaction() {
      if (next != null) {
        next.BeginTransaction();
      }
    }

    public void CommitTransaction() {
      if (next != null) {
        next.CommitTransaction();
      }
    }

    public void RollbackTransaction() {
      if (next != null) {
        next.RollbackTransaction();
      }
    }

    public int GetIsolationLevel() {
      if (next != null) {
        return next.GetIsolationLevel();
      }
      return 0;
    }

    public void SetIsolationLevel(int isolationLevel) {
      if (next != null) {
        next.SetIsolationLevel(isolationLevel);
      }
    }
    
    public String[] GetCatalogs() {
      if (next != null) {
        return next.GetCatalogs();
      }
      return new String[0];
    }
    
    public SchemaInfo[] GetSchemas(String catalog) {
      if (next != null) {
        return next.GetSchemas(catalog);
      }
      return new SchemaInfo[0];
    }
    
    public TableInfo[] GetTables(String catalog, String schema, String like) {
      if (next != null) {
        return next.GetTables(catalog, schema, like);
      }
      return new TableInfo[0];
    }
    
    public TableInfo[] GetViews(String catalog, String schema, String like) {
      if (next != null) {
        return next.GetViews(catalog, schema, like);
      }
      return new TableInfo[0];
    }
    
    public ColumnInfo[] GetColumns(String catalog, String schema, String table) {
      return new ColumnInfo[0];
    }

    public IndexInfo[] GetIndexes(String catalog, String schema, String table) {
      return new IndexInfo[0];
    }

    public SpInfo[] GetProcedures(String catalog, String schema, String like) {
      if (next != null) {
        return next.GetProcedures(catalog, schema, like);
      }
      return new SpInfo[0];
    }
    
    public SpParameterInfo[] GetProcedureParameters(String catalog, String schema, String procName) {
      if (next != null) {
        return next.GetProcedureParameters(catalog, schema, procName);
      }
      return new SpParameterInfo[0];
    }

    /// <summary>
    /// With a next layer, preparation is delegated and preparedQuery is not set here, so
    /// ExecuteQuery will not write insert rows. Only without a next layer is the query remembered.
    /// </summary>
    public IResultSet PrepareQuery(SQLQuery query) {
      if (next != null) {
        return next.PrepareQuery(query);
      }
      preparedQuery = query;
      return null;
    }

    /// <summary>
    /// Uses the prepared query's tree when one is stored. A CREATE TABLE writes the header, and an
    /// INSERT writes values only after a prepare. Every call returns an EmptyDataReader with a
    /// count of 1.
    /// </summary>
    public IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int maxRows)
    {
      SqlParser tree = preparedQuery != null ? preparedQuery.GetQuery() : query.GetQuery();
      if (tree.GetCreateTable() != null) {
        WriteHeader(tree.GetCreateTable());
      }
      else if (tree.GetInsert() != null) {
        if (preparedQuery != null) {
          WriteRow(parameters);
        }
      }

      IResultSet rs = new EmptyDataReader(1);
      return rs;
    }

    public void TestConnection()
    {
    }

    /// <summary>
    /// The file name comes from the filename property, else from _connection. Deleting the old file
    /// before opening in append mode gives each Connect an empty file, unless a writer is still
    /// open.
    /// </summary>
    public void Connect()
    {
      String fname = connection.GetConnectionProperty("filename");
      if (Utilities.IsNullOrEmpty(fname)) {
        fname = connection.GetConnectionProperty("_connection");
      }

      FileHandle rsc;
      lock (fileLock) {
        rsc = new FileHandle(fname);
        if (rsc.IsPresent()) {
          rsc.DeleteEntry();
        }
      }

      OpenWriter(fname);

      // An empty delimiter becomes a comma. Values passing the StringUtil.n check against "tab",
      // "semicolon" or "comma" become their characters, and any other value is used as given.
      String delimiter = connection.GetConnectionProperty("delimiter");
      if (Utilities.IsNullOrEmpty(delimiter)) {
        delimiter = ",";
      }
      if (StringUtil.n(delimiter, "tab")) {
        delimiter = "\t";
      }
      if (StringUtil.n(delimiter, "semicolon")) {
        delimiter = ";";
      }
      if (StringUtil.n(delimiter, "comma")) {
        delimiter = ",";
      }
      this.delimiter = delimiter;
    }

    public void Disconnect()
    {
      CloseWriter();
    }

    public IDataAccess GetNext()
    {
      return next;
    }
    // Engine API ends


    void WriteHeader(SqlCreateTableStatement stmt) {
      // Builds a single row of column names and writes it with Utilities.ToCsv using the current
      // delimiter, without flushing.
      SqlCollection<SqlColumnDefinition> colDefs = stmt.GetColumnDefinitions();
      ObjectList cols = new ObjectList();
      for (int i = 0; i < colDefs.Size(); i++) {
        SqlColumnDefinition cdef = colDefs.Get(i);
        cols.Add(cdef.ColumnName);
      }

      ObjectList rows = new ObjectList();
      rows.Add(cols);
      string sval = Utilities.ToCsv(rows, delimiter, false);
      Write(sval, false);
    }

    /// <summary>
    /// Writes the parameters' original values, in collection order, as one row. It always returns
    /// 1.
    /// </summary>
    int WriteRow(QueryParameterCollection fvs) {
      ObjectList cols = new ObjectList();
      for (int i = 0; i < fvs.Size(); i ++) {
        cols.Add(fvs.Get(i).GetOriginalValue());
      }

      ObjectList rows = new ObjectList();
      rows.Add(cols);
      string sval = Utilities.ToCsv(rows, delimiter, false);
      Write(sval, false);
      return 1;
    }


    void OpenWriter(string fname) {
      lock (fileLock) {
        if (writer == null) {
          writer = new StreamWriter(fname, true, Encoding.UTF8);
        }
      }
    }

    /// <summary>
    /// Text is dropped when the writer is not open. Both callers pass flush as false, so buffered
    /// text reaches the file when CloseWriter closes the StreamWriter.
    /// </summary>
    void Write(string s, bool flush) {
      lock (fileLock) {
        if (writer != null && s != null) {
          writer.Write(s);

          if (flush) {
            writer.Flush();
          }
        }
      }
    }

    /// <summary>
    /// Setting writer to null lets a later Connect open a new one and makes Write a no-op in the
    /// meantime.
    /// </summary>
    void CloseWriter() {
      lock (fileLock) {
        if (writer != null) {
          writer.Close();
        }
        writer = null;
      }
    }
    IDataAccess next;     // Next child
    IDataNode parent;       // Parent
    CacheDataConnection connection;
    TypedHashtable<string, CachedTable> tables = new TypedHashtable<string, CachedTable>();
    /// <summary>
    /// Set only by PrepareQuery when there is no next layer; insert rows are written only while it
    /// is set.
    /// </summary>
    SQLQuery preparedQuery;
    String delimiter;   // Delimiter
    
    TextWriter writer = null;
  }


}
