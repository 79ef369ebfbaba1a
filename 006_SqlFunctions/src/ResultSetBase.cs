using System;
using System.Data.CData.MySQL;
using EvdeFen.Sql;

namespace SqlFunctions {
  /// <summary>
  /// Basic <see cref="IResultSet"/> implementation.
  /// </summary>
  internal abstract class ResultSetBase : IResultSet {
    /// <summary>
    /// Shared by reference with clones through CopyStateTo; only the two formatters are copied.
    /// </summary>
    protected internal CacheDataConnection Context;
    protected internal StatementBase Owner;
    protected internal SqlStatement Statement;
    protected internal ColumnInfo[] Columns;
    protected internal DbOption Options;
    protected internal ValueConverter2 ValueFormat;
    protected internal ValueConverter2 TextFormat;
    /// <summary>
    /// null means no type errors are ignored. An empty array means all types are ignored, which is
    /// what a "*" entry sets. Otherwise the array holds the listed type codes.
    /// </summary>
    protected internal int[] IgnoredTypeCodes;

    /// <summary>
    /// Moves the result set to the preceding row.
    /// </summary>
    /// <returns><code>true</code> if the preceding row is valid. <code>false</code> if there are no more rows.</returns>
    public abstract bool Previous();

    /// <summary>
    /// Moves the result set to the next row.
    /// </summary>
    /// <returns><code>true</code> if the next row is valid. <code>false</code> if there are no more rows.</returns>
    public abstract bool Next();

    /// <summary>
    /// Moves the result set to the specified row index.
    /// </summary>
    /// <param name="index">The index position to be set.</param>
    /// <returns><code>true</code> if the scroll was successful, <code>false</code> otherwise.</returns>
    public abstract bool Absolute(int index);

    public abstract int GetRowCount();

    /// <summary>
    /// Clones this result set.
    /// </summary>
    /// <returns>A <see cref="IResultSet"/> implementation.</returns>
    public abstract ResultSetBase Duplicate();

    /// <summary>
    /// Adds a next page watcher to the result set.
    /// </summary>
    /// <param name="watcher"><see cref="INextPageWatcher"/> object to add to the result set.</param>
    public abstract void AddNextPageWatcher(INextPageWatcher watcher);

    #region CONSTRUCTORS
    protected internal ResultSetBase (SqlStatement statement, CacheDataConnection connection, StatementBase owner) {
      Statement = statement;
      this.Context = connection;
      this.Owner = owner;
      this.IgnoredTypeCodes = null;
      if (this.Context != null) {
        ValueFormat = this.Context.GetIdentifierFormatter ();
        TextFormat = this.Context.GetValueFormatter ();
        // A comma-separated list of type names, for example "date,int" gives two codes. A "*"
        // anywhere discards the codes already read and ignores every type.
        string ignoredTypes = this.Context.GetConnectionProperty ("ignoretypeerrors");
        if (!Utilities.IsNullOrEmpty (ignoredTypes)) {
          string[] typeNames = Utilities.SplitChar (ignoredTypes, ',');
          this.IgnoredTypeCodes = new int[typeNames.Length];
          for (int index = 0; index < typeNames.Length; index++) {
            if (typeNames[index].Equals ("*")) {
              this.IgnoredTypeCodes = new int[0];
              break;
            }
            this.IgnoredTypeCodes [index] = SqlMetadataHelper.GetTypeCode (typeNames[index]);
          }
        }
        Options = this.Context.GetDbOption ();
      } else {
        ValueFormat = ValueConverter2.Instance;
        TextFormat = ValueConverter2.Instance;
      }
      // A null statement produces an empty column array rather than null, so GetColumnCount
      // returns 0.
      SqlCollection<SqlColumn> columns = Statement == null ? new SqlCollection<SqlColumn> () : Statement.GetColumns ();
      Columns = new ColumnInfo[columns.Size ()];
      for (int index = 0; index < columns.Size (); index++) {
        SqlColumn column = columns.Get (index);
        // Every column must already carry metadata; a column without it fails here.
        // RebuildStatement sets it for each column before a result set is built.
        ColumnInfo info = column.GetMetadata ().GetInfo ();
        SqlTable table = column.GetTable ();
        string tableName = info.GetTableName ();
        string tableAlias = table == null ? null : table.GetAlias ();
        // The ordinal is the position in the select list, not the ordinal reported by the source.
        Columns[index] = new ColumnInfo (index, SqlMetadataHelper.QualifyName (tableName, tableAlias, info.GetColumnName (), info.GetColumnAlias ()), tableName, tableAlias, info);
      }
    }
    protected internal ResultSetBase () {
    }
    #endregion
    #region ACCESSORS
    /// <summary>
    /// Returns the result-set metadata.
    /// </summary>
    /// <returns>A <see cref="ColumnInfo"/> array where each element represents the metadata for the matching column.</returns>
    public ColumnInfo[] GetMetadata () {
      return Columns;
    }
    /// <summary>
    /// Closes this result set and releases its statement.
    /// </summary>
    public virtual void Close () {
      Statement = null;
    }
    /// <summary>
    /// Gets the value for the specified column index, converted to the specified type.
    /// </summary>
    /// <param name="column">The column index.</param>
    /// <param name="typeCode">The target data type.</param>
    /// <returns>An object like the matching data.</returns>
    public object GetValue (int column, int typeCode) {
      return this.GetTypedValue (column, typeCode);
    }
    /// <summary>
    /// Gets the value for the current row and the specified column index.
    /// </summary>
    /// <param name="column">The column index.</param>
    /// <returns>An object like the matching data.</returns>
    public object GetValue (int column) {
      return GetColumnValue (column);
    }
    /// <summary>
    /// Gets the value for the specified column index, converted to the specified type.
    /// </summary>
    /// <param name="column">The column index.</param>
    /// <param name="typeCode">The target data type.</param>
    /// <returns>An <see cref="object"/> like the matching data.</returns>
    public virtual object GetTypedValue (int column, int typeCode) {
      // Scale is read only for type codes 7, 8 and 15; every other type passes zero. A negative
      // column index skips the metadata lookup.
      int scale = 0;
      if (column > -1 && Columns != null) {
        switch (typeCode) {
          case 7:
          case 8:
          case 15:
            scale = Columns[column].GetScale ();
            break;
        }
      }
      return this.ReadValue (column, typeCode, scale);
    }
    /// <summary>
    /// Gets the value for the current row and the specified column index.
    /// </summary>
    /// <param name="column">The column index.</param>
    /// <returns>An <see cref="object"/> like the matching data.</returns>
    public virtual object GetColumnValue (int column) {
      // With no metadata, or with a negative index, the value is read as type 16 with zero scale.
      int typeCode = 16;
      int scale = 0;
      if (column > -1 && Columns != null) {
        ColumnInfo info = Columns[column];
        typeCode = info.GetDataType ();
        switch (typeCode) {
          case 7:
          case 8:
          case 15:
            scale = info.GetScale ();
            break;
        }
      }
      return this.ReadValue (column, typeCode, scale);
    }
    /// <summary>
    /// Gets the number of rows affected by the statement that produced this result set. 
    /// </summary>
    /// <returns>The number of rows affected, or -1 if not found.</returns>
    public virtual int GetRowsAffected () {
      return -1;
    }
    /// <summary>
    /// Gets the number of columns in the result set. 
    /// </summary>
    /// <returns>The number of columns.</returns>
    public virtual int GetColumnCount () {
      return Columns.Length;
    }
    /// <summary>
    /// Returns the original <see cref="SqlStatement"/> object.
    /// </summary>
    /// <returns>A <see cref="SqlStatement"/> object.</returns>
    public SqlStatement GetStatement () {
      return Statement;
    }
    /// <summary>
    /// Tells if a column needs to be ignored due to a type conversion error.
    /// </summary>
    /// <param name="typeCode">The column's data type.</param>
    /// <returns><code>true</code> if the column needs to be ignored, <code>false</code> otherwise.</returns>
    protected internal bool IsTypeIgnored (int typeCode) {
      // Callers skip a column whose conversion failed when this returns true.
      if (this.IgnoredTypeCodes == null) {
        return false;
      }
      if (this.IgnoredTypeCodes.Length == 0) {
        return true;
      }
      foreach (int ignored in this.IgnoredTypeCodes) {
        if (ignored == typeCode) {
          return true;
        }
      }
      return false;
    }
    /// <summary>
    /// Reads the value for the specified column index, having as final target a specified native type.
    /// </summary>
    /// <param name="column">The column index.</param>
    /// <param name="typeCode">The native type.</param>
    /// <param name="scale">The scale of numeric values.</param>
    /// <returns>An <see cref="object"/> like the matching data.</returns>
    protected internal virtual object ReadValue (int column, int typeCode, int scale) {
      return null;
    }
    public virtual int GetPageIndex () {
      return 0;
    }
    /// <summary>
    /// Copies the state of this result set to the specified result set.
    /// </summary>
    protected internal virtual void CopyStateTo (ResultSetBase target) {
      // The column metadata and statement are shared with the target, not copied. Closing one
      // result set sets only its own Statement to null.
      target.Context = this.Context;
      target.Owner = this.Owner;
      target.Statement = Statement;
      target.Columns = Columns;
      target.Options = Options;
      target.IgnoredTypeCodes = IgnoredTypeCodes;
      if (ValueFormat != null) {
        target.ValueFormat = ValueFormat.Clone ();
      }
      if (TextFormat != null) {
        target.TextFormat = TextFormat.Clone();
      }
    }
    #endregion
  }
}
