/*
 * Abstract base for result sets. The constructor takes the read and write converters, the DbOption
 * and an "ignoretypeerrors" list from the connection, or uses default converters when there is no
 * connection. It then builds a ColumnInfo array from the statement's columns. Value reads pass
 * through GetValue, GetColumnValue or GetScaledValue, which choose a scale for types 7, 8 and 15
 * and then call ReadValue; subclasses override ReadValue, because the base version returns null.
 * Navigation, counting and Clone are left to subclasses.
 */
using System;
using MelmeTro;
using EvdeFen;
using EvdeFen.Sql;

namespace Asn1Codec {
  public abstract partial class ResultSetBase : IResultSet {
    
    protected internal BaseDataStatement Options;
    
    protected internal SqlValueConverter ReadState;

    protected internal SqlValueConverter WriteState;

    protected internal DbOption DbOptions;


    protected internal SqlStatement Statement;

    protected internal ColumnInfo[] Columns;
    
    protected internal ApiServerConnectionBase Connection;
    
    /// <summary>
    /// Null means no type is ignored, an empty array means every type is ignored, and otherwise the
    /// array holds resolved type codes that IsColumnIgnored matches against.
    /// </summary>
    protected internal int[] IgnoredTypeErrorColumns;

    internal TypedList<MIRORELItem> Items;

    internal int Position;

    internal RowCursor Cursor;

    internal bool IsDirty;

    internal bool IsLoaded;

    internal OutputStream Settings;

    internal int RowCount;

    internal int FetchSize;

    internal TypedList<MIRORELItem> PendingItems;

    public abstract bool Previous();
    public abstract bool Next();
    public abstract bool Absolute(int rowIdx);
    public abstract int GetRecordCount();
    public abstract ResultSetBase Clone();
    public abstract void AddNextPageWatcher(INextPageWatcher p);

    protected internal ResultSetBase(SqlStatement query,ApiServerConnectionBase conn, BaseDataStatement trxManager) {
      Statement = query;

      Connection = conn;
      Options = trxManager;
      IgnoredTypeErrorColumns = null;

      if (Connection != null) {
        ReadState = Connection.GetSqlEngine();

        WriteState = Connection.GetSqlDialect();

        Object s = Connection.GetConnectionProperty("ignoretypeerrors");
        // Example: for "x,*,y", entry 0 is resolved, then "*" at index 1 replaces the array with
        // an empty one and the loop stops, so "y" is never read and all types count as ignored.
        if (!string.IsNullOrEmpty(s as string)) {
          object i = (s as String).Split(',');
          IgnoredTypeErrorColumns = new int[(i as string[]).Length];
          for (int e = 0; e < (i as string[]).Length; e++) {
            String o = (i as string[])[e];
            if (o.Equals("*")) {
              IgnoredTypeErrorColumns = new int[0];
              break;
            }
            IgnoredTypeErrorColumns[e] = SqlMetadataHelper.ResolveTypeCode(o);
          }
        }

        // DbOptions is set only on this branch, so it stays null when there is no connection.
        DbOptions = Connection.GetDbOption();
      } else {
        ReadState = SqlValueConverter.Default;
        WriteState = SqlValueConverter.Default;
      }

      // A null statement gives an empty column array, so GetColumnCount returns 0 instead of
      // failing.
      SqlCollection<SqlColumn> columns = (Statement != null) ? Statement.GetColumns() : new SqlCollection<SqlColumn>();

      Columns = new ColumnInfo[columns.Size()];
      
      for (int s = 0; s < columns.Size(); ++s) {
        SqlExpression column = columns.Get(s);
        ColumnInfo meta = (column as SqlColumn).GetMetadata().GetInfo();

        Object table = (column as SqlColumn).GetTable();
        String tableName = meta.GetTableName();
        // An alias is taken only when the column's table is a SqlTable; otherwise the qualified
        // name is built with a null alias.
        String alias = (table is SqlTable) ? (table as SqlTable).GetAlias() : null;
        Columns[s] = new ColumnInfo(s,SqlMetadataHelper.BuildQualifiedName(tableName,alias,
          (meta as ColumnInfo).GetColumnName(),(meta as ColumnInfo).GetColumnAlias()),tableName,alias,meta);
      }
    }

    protected internal ResultSetBase() {}

    public ColumnInfo[] GetMetadata() {
      return this.Columns;
    }

    public virtual void Close() {
      Statement = null;
    }

    /// <summary>
    /// Any exception from the read is rethrown as a MIRORELException tagged "QueryResultSet" that
    /// carries the original exception text.
    /// </summary>
    public Object GetValueSafe(int columnIndex) {
      try {
        return GetValue(columnIndex);
      } catch (Exception ex) {
        throw new MIRORELException("QueryResultSet",MimeCodecException.GetExceptionText(ex));
      }
    }

    /// <summary>
    /// GetScaledValue uses this first argument as a column index into Columns.
    /// </summary>
    public object GetValue(int row, int type) {
      return GetScaledValue(row,type);
    }

    public Object GetValue(int columnIndex) {
      return GetColumnValue(columnIndex);
    }

    /// <summary>
    /// Only types 7, 8 and 15 look up a scale. For example, (2, 8) uses Columns[2].GetScale(),
    /// while (2, 4) passes scale 0. A negative index or null Columns skips the lookup.
    /// </summary>
    public virtual object GetScaledValue(int row, int type) {
      int scale = 0; 
      if (row > -1 && this.Columns != null) {
        switch (type) {
          case 7: case 8: case 15:
            ColumnInfo ci = this.Columns[row];
            scale = ci.GetScale();
            break;
        }
      }
      return ReadValue(row,type,scale);
    }

    /// <summary>
    /// The type comes from column metadata, so the caller does not pass it. With a negative index
    /// or null Columns, the type falls back to 16 with scale 0.
    /// </summary>
    public virtual object GetColumnValue(int columnIndex) {
      int type = 16; int scale = 0;
      if(columnIndex > -1 && this.Columns != null) {
        ColumnInfo cmd = this.Columns[columnIndex];
        type = cmd.GetDataType();
        switch (type) {
          case 7: case 8: case 15:
            scale = cmd.GetScale();
            break;
        }
      }
      return ReadValue(columnIndex,type,scale);
    }

    public virtual int GetRowsAffected() { 
      return -1; 
    }

    public virtual int GetColumnCount() { 
      return this.Columns.Length; 
    }
    
    public SqlStatement GetStatement() {
      return Statement;
    }

    /// <summary>
    /// The empty-array check must come before the loop, because an empty array stands for the "*"
    /// wildcard and would otherwise return false.
    /// </summary>
    protected internal bool IsColumnIgnored(int targetType) {
      if(IgnoredTypeErrorColumns == null) {
        return false;
      }
      if(IgnoredTypeErrorColumns.Length == 0) {
        return true;
      }
      for(int t = 0; t < IgnoredTypeErrorColumns.Length; t++) {
        if(IgnoredTypeErrorColumns[t] == targetType) {
          return true;
        }
      }
      return false;
    }

    protected internal virtual object ReadValue(int columnIndex, int type, int scale) { return null; }

    public virtual int GetCurrentRow() { return 0; }

    /// <summary>
    /// Connection, statement, columns and the ignore list are shared by reference. The converters
    /// are cloned so that each instance gets its own converter objects. Position, cursor, items and
    /// counts are not copied.
    /// </summary>
    protected internal virtual void CopyStateTo(ResultSetBase t) {
      t.Connection = Connection;
      t.Options = Options;
      t.Statement = Statement;
      t.Columns = Columns;
      t.DbOptions = DbOptions;
      t.IgnoredTypeErrorColumns = IgnoredTypeErrorColumns;

      if(ReadState != null) {
        t.ReadState = ReadState.Clone();
      }
      if(WriteState != null) {
        t.WriteState = WriteState.Clone();
      }
    }
  }
}
