using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Data;
using System.IO;
using MelmeTro;
using EvdeFen.Sql;
using Asn1Codec;

namespace EvdeFen.ADO {
  /// <summary>
  /// Represents arguments for the ADO provider event.
  /// </summary>
  public class ADOLogEventArgs : EventArgs {
    private int verbosity;
    private string message;

    public ADOLogEventArgs(int verbosity, string message) {
      this.verbosity = verbosity;
      this.message = message;
    }

    public int Verbosity { get { return verbosity; } }
    public string Message { get { return message; } }

  }

  public abstract partial class ADODataAdapterImpl : DbDataAdapter {

    #region Private Methods

    private bool readOnly = false;
    private int updateBatchSize;
    private IBatchOperationMgr batchOpMgr;
    private IList<IDbCommand> batchCommands;

    #endregion

    protected ADODataAdapterImpl() {
    }

    #region Internal Methods

    abstract protected ADOConnectionImpl GetConnection();

    /// <summary>
    /// Gets the number of rows that will be processed in each batch.
    /// </summary>
    internal int GetBatchSize() {
      return updateBatchSize;
    }

    /// <summary>
    /// Sets the number of rows that will be processed in each batch.
    /// </summary>
    internal void SetBatchSize(int value) {

      // Zero is accepted; negative sizes are rejected before any state changes.
      if (0 > value) {
        throw new ArgumentOutOfRangeException("value");
      }

      // Once the batch size has been set through this method, Update no longer replaces
      // UpdateBatchSize with the connection's BatchSize setting.
      readOnly = true;

      updateBatchSize = value;

    }

    #endregion

    /// <summary>
    /// Performs any initialization required before processing in batch.
    /// </summary>
    protected override void InitializeBatching() {
      batchCommands = new List<IDbCommand>();
      // Only the mode "General", in any letter case, selects BatchOperationMgr; any other value or
      // a missing setting falls back to SqlBatchManager.
      var mode = ConfigReader.Instance.GetConfigAsString(DbOptions.BatchOperationMode, null);
      var conn = GetConnection();

      // With no connection, batchOpMgr is not created here, and the later batch calls that use it
      // would fail on null.
      if (conn != null) {
        if (mode != null && mode.Equals("General", StringComparison.InvariantCultureIgnoreCase)) {
          batchOpMgr = new BatchOperationMgr(conn.GetInnerConnection());
        } else {
          batchOpMgr = new SqlBatchManager(conn.GetInnerConnection());
        }
      }
    }

    /// <summary>
    /// Adds the specified command to the set of commands to execute in a batch.
    /// </summary>
    /// <param name="command">The command to be added to the batch.</param>
    protected override int AddToBatch(IDbCommand command) {
      batchCommands.Add(command);

      var parameters = ((ADOCommandImpl)command).CurrentParameters();

      QueryParameterCollection queryParameterCollection = parameters;

      // Command text is expanded before it is handed to the manager, so the batch holds the final
      // text rather than the raw CommandText.
      batchOpMgr.AddBatch(((ADOCommandImpl)command).sqlparse(command.CommandText), queryParameterCollection);

      // The returned identifier is the zero-based position in the manager's batch, which is what
      // GetBatchedParameter and GetBatchedRecordsAffected expect back.
      int count = batchOpMgr.GetBatchCount() - 1;

      // Return the index of the added command.
      return (count);
    }

    /// <summary>
    /// Clears the current batch.
    /// </summary>
    protected override void ClearBatch() {
      batchCommands.Clear();

      batchOpMgr.ClearBatch();
    }

    /// <summary>
    /// Executes the current batch.
    /// </summary>
    /// <returns>The number of rows affected by the batch.</returns>
    protected override int ExecuteBatch() {
      int[] arr = batchOpMgr.ExecuteBatch();
      int affectedRows = 0;
      int j = 0;
      Exception exc = null;

      // All per-command row counts are summed before anything is thrown, and only the first error
      // reported by the manager is rethrown; later errors are dropped.
      foreach (int i in arr) {
        affectedRows += i;

        object tempErr = batchOpMgr.GetBatchError(j++);

        if ((tempErr is Exception) && !(exc is Exception)) {
          exc = (Exception)tempErr;
        }
      }

      if (exc is Exception) {
        // Throwing here discards the summed row count, so the caller sees the error instead of a
        // partial total.
        throw exc;
      }

      return affectedRows;
    }

    /// <summary>
    /// Terminates batching.
    /// </summary>
    protected override void TerminateBatching() {
      batchOpMgr = null;
      batchCommands = null;
    }

    /// <summary>
    /// Gets the data parameter in the specified batch command at the specified index.
    /// </summary>
    /// <param name="commandIdentifier">The index of the batch command to return.</param>
    /// <param name="parameterIndex">The index of the parameter to return.</param>
    /// <returns>The specified parameter.</returns>
    protected override IDataParameter GetBatchedParameter(int commandIdentifier, int parameterIndex) {

      // The identifier is checked against the manager's count, which must stay in step with
      // batchCommands for the index below to be valid.
      ValidateCommandIdentifier(commandIdentifier);

      var command = batchCommands[commandIdentifier];

      int paramCount = command.Parameters == null ? 0 : command.Parameters.Count;
      if (parameterIndex < 0 || parameterIndex >= paramCount) {
        throw new ArgumentOutOfRangeException("parameterIndex");
      }

      return (IDataParameter)command.Parameters[parameterIndex];
    }

    /// <summary>
    /// Returns the number of records affected by each command in the specified batch command.
    /// </summary>
    /// <param name="commandIdentifier">The command identifier.</param>
    /// <param name="recordsAffected">When this method returns, contains the number of records affected by each command in the specified batch command.  This parameter is passed uninitialized.</param>
    /// <param name="error">When this method returns, contains an error that occured while executing the batch command.  This parameter is passed uninitialized.</param>
    /// <returns>True if the number of records affected by each command in the specified batch command was successfully retrieved, false otherwise.</returns>
    protected override bool GetBatchedRecordsAffected(int commandIdentifier, out int recordsAffected, out Exception error) {
      recordsAffected = batchOpMgr.GetBatchAffectedRows(commandIdentifier);
      error = batchOpMgr.GetBatchError(commandIdentifier);
      // Always reports success; any per-command error is handed back through the error argument
      // instead.
      return true;
    }

    #region Helper methods

    /// <summary>
    /// Validates the specified command identifier.
    /// </summary>
    /// <param name="commandIdentifier">The command identifier.</param>
    void ValidateCommandIdentifier(int commandIdentifier) {
      if (commandIdentifier < 0 || commandIdentifier >= batchOpMgr.GetBatchCount()) {
        throw new ArgumentOutOfRangeException("commandIdentifier");
      }
    }

    #endregion

    
    /// <summary>
    /// Updates the values in the specified DataRow, using the specified DataTableMapping.
    /// </summary>
    /// <param name="dataRows">An array of <see cref="System.Data.DataRow"/> objects to use to update the data source.</param>
    /// <param name="tableMapping">The <see cref="System.Data.Common.DataTableMapping"/> to use.</param>
    protected override int Update(DataRow[] dataRows, DataTableMapping tableMapping) {

      var conn = GetConnection();
      // The connection's BatchSize setting, default 0, is applied on every Update unless
      // SetBatchSize was called first.
      if (conn != null && !readOnly) {
        UpdateBatchSize = conn.GetInnerConnection().GetConnectionInt("BatchSize", 0);
      }

      // Call the base Update method.
      int rows = base.Update(dataRows, tableMapping);

      return rows;
    }
  }




  /// <summary>
  /// Wraps an IResultSet. The fetchRow and startRow flags let AdvanceResultSet read the first row
  /// ahead of time, and Read then hands that row back before it calls Next again.
  /// </summary>
  public abstract class ADODataReaderImpl : DbDataReader {

    #region Private Methods

    /// <summary>
    /// Indicates whether the end of the current result set has been reached.
    /// </summary>
    private bool finished = false;
    private int totalRecordsAffected = 0;
    private string tableName = null;
    private int[] colTypes;
    private IResultSet rs;
    private Hashtable fieldNameMappings;
    private CacheDataAccess cacheDataAccess;
    private bool rowsAffectedUnknown = false;
    private bool fetchRow = false;
    private bool startRow = true;

    #endregion

    #region Events

    /// <summary>
    /// Closing event.
    /// </summary>
    internal EventHandler closing;

    private EventHandler resultSetChanged;

    internal event EventHandler ResultSetChanged {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      add {
        resultSetChanged = (EventHandler)Delegate.Combine(resultSetChanged, value);
      }
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      remove {
        resultSetChanged = (EventHandler)Delegate.Remove(resultSetChanged, value);
      }
    }

    #endregion

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="rs">The data reader this DbDataReader wraps.</param>
    internal ADODataReaderImpl(IResultSet rs, string tableName) {
        this.finished = false;
        this.totalRecordsAffected = 0;
        this.rowsAffectedUnknown = false;
        this.fetchRow = false;
        this.startRow = true;
        this.cacheDataAccess = null;
        this.rs = rs;
        this.tableName = tableName;
      }

      /// <summary>
      /// The finalizer closes the reader so the result set and any cached connection are released
      /// even when the caller never calls Close.
      /// </summary>
      ~ADODataReaderImpl() {
        Close();
      }

    #region Methods

    /// <summary>
    /// Closes the DataReader object.
    /// </summary>
    public override void Close() {

      // Execute the DataReader.Closed event handler
      if (closing != null) {
        closing(this, EventArgs.Empty);
        // The handler is cleared after it is raised so that a second Close, or the finalizer, does
        // not raise it again.
        closing = null;
      }

      // Close connection.
      if (cacheDataAccess != null) {
        cacheDataAccess.CloseConnection();
      }

      // Call the result set's Close() method.
      if (rs != null) {
        rs.Close();
        // A null rs is what marks the reader as closed for IsClosed, Read and Validate.
        rs = null;
      }
    }

    /// <summary>
    /// Advances the DataReader to the next result, when reading the results of batch Transact-SQL statements.
    /// </summary>
    public override bool NextResult() {

      // Check if reader is closed.
      if (this.IsClosed2()) {
        throw ApiExceptionFactory.CreateDbException(500, "Invalid attempt to call NextResult when reader is closed.", new object[0]);
      }

      if (rs is IMultipleResultSet) {
        IMultipleResultSet multipleResultSet = rs as IMultipleResultSet;
        if (multipleResultSet.NextResult()) {
          AdvanceResultSet();

          // Return true.
          return true;
        } else {
          // Return false.
          return false;
        }
      }

      // Return false.
      return false;
    }

    /// <summary>
    /// Advances the DataReader to the next record.
    /// </summary>
    public override bool Read() {
      // Check if the result set is closed.
      if (rs == null) {
         throw ApiExceptionFactory.CreateDbException(300, null, null);
      }

      // Move past an empty result set.
      if (rs is MultipleResultSet && (rs as MultipleResultSet).GetCurrentResultSet() is EmptyResultSet) {
        NextResult();
      }

      if (finished) {
        return false;
      }

      // Use the row that was fetched in advance, if any.
      if (fetchRow && startRow) {
        this.startRow = false;
        finished = false;
      }
      else {
        finished = !rs.Next();
      }

      // return whether or not we've reached the end of the result set.
      return !finished;
    }

    #endregion

    #region IDataRecord Methods

    public override IEnumerator GetEnumerator() {
      return new DbEnumerator(this);
    }

    public override string GetName(int ordinal) {
      return (rs.GetMetadata() == null) ? string.Empty : rs.GetMetadata()[ordinal].GetColumnAlias();
    }

    public override int GetOrdinal(string name) {
      // Lookup is case-insensitive because the mapping keys are stored lower-cased in
      // AdvanceResultSet.
      String colName = name.ToLower();

      // Before any result-set metadata has been loaded this returns -1 rather than throwing.
      if (fieldNameMappings == null) {
        return -1;
      }
      else if (fieldNameMappings.ContainsKey(colName)) {
        return (int)fieldNameMappings[colName];
      }
      else {
        throw ErrorFactory2.Create("DataException", "The column [{0}] does not exist", new object[] { name });
      }
    }

    public override DataTable GetSchemaTable() {
      try {
        return SchemaInfo2.BuildColumnsTable(rs.GetMetadata(), tableName);
      }
      catch (Exception ex) {
        throw ApiExceptionFactory.CreateDbException(400, ex.Message, null);
      }
    }

    public override object GetValue(int ordinal) {
      // Validate that the reader can be read.
      Validate();

      object ret = rs.GetValue(ordinal);

      // Null values from the result set are reported as DBNull, as the data reader contract
      // expects.
      if (ret == null) {
        return DBNull.Value;
      }
      
      // Date, time and Guid columns are normalized to their CLR types according to the column type
      // recorded in AdvanceResultSet; other types pass through unchanged.
      switch(colTypes[ordinal]) {
        case (int)System.Data.DbType.Date:
		    case (int)System.Data.DbType.DateTime:
          ret = SchemaInfo2.ToDateTime(ret);
          break;
        case (int)System.Data.DbType.Time:
          ret = SchemaInfo2.ToTimeSpan(ret);
          break;
        case (int)System.Data.DbType.Guid:
          ret = SchemaInfo2.ToGuid(ret);
          break;
        default:
		      break;
	    }

      return ret;

    }

    public override int GetValues(object[] values) {

      if (values == null) {
        throw new ArgumentNullException(ErrorFactory2.Format("DataReader values are null.", new object[0]));
      }

      // Validate that the reader can be read.
      Validate();

      // Copies no more than the caller's array can hold, and the return value is the number
      // actually filled.
      int length = Math.Min(values.Length, FieldCount);

      for (int i = 0; i < length; i++) {
        values[i] = GetValue(i);
      }

      return length;
    }

    public override bool IsDBNull(int ordinal) {
      return GetValue(ordinal) == DBNull.Value;
    }

    public override Type GetFieldType(int ordinal) {
      return SchemaInfo2.ToClrType(colTypes[ordinal]);
    }

    public override String GetDataTypeName(int ordinal) {
      var t = this.GetFieldType(ordinal);
      return t != null ? t.ToString() : (String)null;
    }

    public override bool GetBoolean(int ordinal) {
      object value;
      value = rs.GetValue(ordinal, (int)System.Data.DbType.Boolean);
      
      if (value == null) {
        ThrowAsTypeCastException();
      }

      return (bool)value;
    }

    public override byte GetByte(int ordinal) {
      object value;
      value = rs.GetValue(ordinal, (int)System.Data.DbType.Byte);

      if (value == null) {
        ThrowAsTypeCastException();
      }

      return (byte)value;
    }

    public override char GetChar(int ordinal) {
      object value;
      // Chars are requested as the Byte type and then cast to char.
      value = rs.GetValue(ordinal, (int)System.Data.DbType.Byte);

      if (value == null) {
        ThrowAsTypeCastException();
      }

      return (char)(byte)value;
    }

    public override DateTime GetDateTime(int ordinal) {
      object value;
      value = rs.GetValue(ordinal, (int)System.Data.DbType.DateTime);
      if (value == null) {
        ThrowAsTypeCastException();
      }
      return SchemaInfo2.ToDateTime(value);
    }

    public override decimal GetDecimal(int ordinal) {
      object value;
      value = rs.GetValue(ordinal, (int)System.Data.DbType.Decimal);

      if (value == null) {
        ThrowAsTypeCastException();
      }

      return (decimal)value;
    }

    public override double GetDouble(int ordinal) {
      object value;
      value = rs.GetValue(ordinal, (int)System.Data.DbType.Double);

      if (value == null) {
        ThrowAsTypeCastException();
      }

      return (double)value;
    }

    public override float GetFloat(int ordinal) {
      object value;
      value = rs.GetValue(ordinal, (int)System.Data.DbType.Single);

      if (value == null) {
        ThrowAsTypeCastException();
      }

      return (float)value;
    }

    public override Guid GetGuid(int ordinal) {
      object value;
      // Guids are read as strings and parsed; a value that does not parse is reported as a
      // type-cast error.
      value = rs.GetValue(ordinal, (int)System.Data.DbType.String);

      if (value == null) {
        ThrowAsTypeCastException();
      }

      try {
        return new Guid((string)value);
      } catch (Exception) {
        ThrowAsTypeCastException();
        // Never reached, since ThrowAsTypeCastException always throws; it is there only so every
        // path returns a value.
        return Guid.Empty;
      }
    }

    public override Int16 GetInt16(int ordinal) {
      object value;
      value =  rs.GetValue(ordinal, (int)System.Data.DbType.Int16);

      if (value == null) {
        ThrowAsTypeCastException();
      }
      return (short)value;

    }

    public override Int32 GetInt32(int ordinal) {
      object value;
      value = rs.GetValue(ordinal, (int)System.Data.DbType.Int32);

      if (value == null) {
        ThrowAsTypeCastException();
      }
      return (int)value;
    }

    public override Int64 GetInt64(int ordinal) {
      object value;
      value = rs.GetValue(ordinal, (int)System.Data.DbType.Int64);

      if (value == null) {
        ThrowAsTypeCastException();
      }
      return (long)value;
    }

    public override string GetString(int ordinal) {
      object value;
      value = rs.GetValue(ordinal, (int)System.Data.DbType.String);

      if (value == null) {
        ThrowAsTypeCastException();
      }
      return (String)value;
    }

    public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) {

      object value = (byte[])rs.GetValue(ordinal, (int)System.Data.DbType.Binary);
      if (!(value is byte[])) {
        ThrowAsTypeCastException();
      }

      // With no buffer, only the total length of the value is returned, which lets a caller size
      // its buffer before the real read.
      if (buffer == null) {
        return ((byte[])value).Length;
      }

      if(bufferOffset >= buffer.Length || bufferOffset < 0) {
        throw new IndexOutOfRangeException("bufferOffset");
      }

      // The check counts only the requested length, so a longer request throws even when the
      // source holds fewer bytes than that and the copy would be clipped below.
      if(buffer.Length < length + bufferOffset) {
        throw new IndexOutOfRangeException("bufferOffset");
      }
      // An empty array allows dataOffset 0 so that a zero-length value can still be read; on any
      // non-empty value the offset must fall inside it.
      if (dataOffset < 0 || ((dataOffset >= (((byte[])value).Length)) && (((byte[])value).Length > 0))) {
        throw new IndexOutOfRangeException("dataOffset");
      }

      // Clips the copy to the bytes left after dataOffset. For example, a 10-byte value read at
      // offset 8 with length 5 copies 2 bytes and returns 2.
      if (((byte[])value).Length < (dataOffset + length)){
        length = (int)(((byte[])value).Length - dataOffset);
      }
      Array.Copy(((byte[])value), (int)dataOffset, buffer, bufferOffset, length);
      return (long)length;
    }

    public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) {

      if (buffer == null) {
        throw new ArgumentNullException(ErrorFactory2.Format("DataReader buffer is null.", new object[0]));
      }

      object value = GetString(ordinal);

      // A null or empty string copies nothing and returns 0 without looking at the offsets.
      if (string.IsNullOrEmpty((string)value)) {
        return 0;
      }

      int realLength = ((string)value).Length;
      // The count is bounded by the characters left after dataOffset, by the room left in the
      // buffer and by the requested length. For example, a 10-character string at offset 4 into a
      // 100-slot buffer at offset 0 with length 3 copies 3 characters.
      int count = Math.Min(realLength - (int)dataOffset, buffer.Length - bufferOffset);
      count = Math.Min(count, length);

      for (int i = 0; i < count; i++) {
        buffer[i + bufferOffset] = ((string)value)[i + (int)dataOffset];
      }

      return (long)count;
    }

    internal TimeSpan GetTimeSpan(int ordinal) {
      object value;
      value = rs.GetValue(ordinal, (int)System.Data.DbType.Time);

      if (value == null)
        ThrowAsTypeCastException();

      return SchemaInfo2.ToTimeSpan(value);
    }

    #endregion

    private void Validate() {
      if (this.rs == null){
        throw ApiExceptionFactory.CreateDbException(300, null, null);
      }
      if (finished) {
        throw ApiExceptionFactory.CreateDbException(302, null, null);
      }
    }

    /// <summary>
    /// The number of fields in the row.
    /// </summary>
    internal int GetColumnCount() {
      return rs.GetMetadata() == null ? 0 : rs.GetMetadata().Length;
    }

    internal int GetRecordsAffected() {
      return totalRecordsAffected;
    }

    internal int GetDepth() {
      return 0;
    }

    /// <summary>
    /// Reports only whether AdvanceResultSet found a first row in the current result set.
    /// </summary>
    internal bool HasRows2() {
      return this.fetchRow;
    }

    internal bool IsClosed2() {
      return rs == null;
    }

    private void ThrowAsTypeCastException() {
      throw ApiExceptionFactory.CreateDbException(401, null, null);
    }


    internal void AdvanceResultSet() {
      if (rs == null) {
        this.fetchRow = false;
      }
      else {
        if (rs.Next()) {
          this.fetchRow = true;
          this.startRow = true;
        }
        else {
          this.fetchRow = false;
        }

        // An unknown count from the previous result set is reset so it is not added to the new
        // one.
        if (rowsAffectedUnknown) {
          totalRecordsAffected = 0;
        }

        int recordsAffected = 0;
        if (rs != null) {
          recordsAffected = rs.GetRowsAffected();
        }

        // A negative count means the rows affected are unknown. The negative value is kept only
        // while no positive total has been gathered; known counts add to the total. For example,
        // counts of 3 and then 2 give 5.
        rowsAffectedUnknown = recordsAffected < 0;
        if (rowsAffectedUnknown && totalRecordsAffected <= 0) {
          totalRecordsAffected = recordsAffected;
        }
        else if (!rowsAffectedUnknown) {
          totalRecordsAffected += recordsAffected;
        }

        // The finished flag is reset before the metadata is rebuilt, so the new result set can be
        // read.
        this.finished = false;

        var schema = rs.GetMetadata();
        if (schema == null) {
          colTypes = null;
          fieldNameMappings = null;
        }
        else {
          colTypes = new int[schema.Length];
          fieldNameMappings = new Hashtable();
          for (int i = 0; i < schema.Length; i++) {
            colTypes[i] = schema[i].GetDataType();
            var colName = (schema[i].GetColumnAlias()).ToLower();
            // When column aliases repeat, ignoring case, the first ordinal wins.
            if (!fieldNameMappings.ContainsKey(colName)) {
              fieldNameMappings[colName] = i;
            }
          }
        }

        // The event is raised only for results that implement ISPResultSet.
        if (resultSetChanged != null && rs is EvdeFen.Sql.ISPResultSet) {
          resultSetChanged.Invoke(rs, new EventArgs());
        }
      }
      }
  }



}

namespace Asn1Codec {
  #region record selector

  /// <summary>
  /// Implements sql query visitor for internal query execution.
  /// </summary>
  internal sealed class SqlQueryMetadataVisitor : EvdeFen.Sql.ISqlQueryVisitor {
    private ApiServerConnectionBase conn;
    private ColumnMapping[] queries;
    private int ind;

    public SqlQueryMetadataVisitor(ApiServerConnectionBase conn, ColumnMapping[] query) {
      this.conn = conn;
      this.queries = query;
      this.ind = 0;
    }

    /// <summary>
    /// Visit on sql statement - does nothing.
    /// </summary>
    /// <param name="statement">The sql statement associated with current select query.</param>
    public void Visit(EvdeFen.Sql.SqlStatement statement) {
    }

    /// <summary>
    /// Visit on sql column.
    /// </summary>
    /// <param name="column">The sql column selected in query.</param>
    public void Visit(EvdeFen.Sql.SqlColumn column) {
        // Each visited column takes the next ColumnMapping in order, so the visit order must match
        // the order of the array, and there must be at least as many mappings as columns.
        var defaultType = SchemaInfo2.GetColumnSizes(queries[ind].Scale, "0", "0");
        var meta = new EvdeFen.Sql.SqlColumnMeta(new EvdeFen.Sql.ColumnInfo(-1, "", "", "", "", queries[ind].Name, queries[ind].Scale, defaultType[0], defaultType[1], defaultType[2], SchemaInfo2.GetSqlTypeName(queries[ind].Scale, ""), false, false, false, true, true, false, false, (string)null, (string)null, (ObjectHashtable)null));

        column.SetMetadata(meta);
        meta.EvaluateConstant = false;
        meta.EvaluateFormula = false;

        // Set the original name.
        meta.OriginalName = queries[ind].Name;

        // Check to see if the column is a constant column.
        if (column is EvdeFen.Sql.SqlConstantColumn) {
        meta.SqlConstant = column.Evaluate();
        // A constant is evaluated directly only when the mapping supplies no formula.
        meta.EvaluateConstant = queries[ind].Formula == null;
      }

      // Check to see if the column is a formula column.
      if (column is EvdeFen.Sql.SqlFormulaColumn) {
        meta.Formula = SqlFormula.Create(this.conn, null, (EvdeFen.Sql.SqlFormulaColumn)column, null, null, "Disable");
        meta.EvaluateFormula = true;
      }

      // Check to see if formula query is not null.
      if (queries[ind].Formula != null) {
        meta.Formula = queries[ind].Formula;
        meta.EvaluateFormula = true;
      }

      // Increment to next query index.
      ++ind;
    }

    /// <summary>
    /// Visit on sql condition node - does nothing.
    /// </summary>
    /// <param name="node">The sql condition node contained in query.</param>
    public void Visit(EvdeFen.Sql.SqlConditionNode node) {
      // do not implement any visitation.
    }

    /// <summary>
    /// Visit on sql table.
    /// </summary>
    /// <param name="table">The sql table contained in query.</param>
    public void Visit(EvdeFen.Sql.SqlTable table) {
    }

    internal sealed class VisitorState {
      internal EvdeFen.Sql.ColumnInfo[] columns;
      internal dbops.RealDbDataAccess dataAccess;
      internal SqlValueConverter session;
      internal int[] columnIndexes;

      internal VisitorState() {
      }
    }
  }


  #endregion
}

namespace EvdeFen.ADO {
  public abstract partial class ADOParameterCollectionImpl : DbParameterCollection {

    protected ADOParameterCollectionImpl() {
    }
  }

  public abstract class ADOParameterImpl : DbParameter {

    /// <summary>
    /// The hidden member that stores the backing value of the DbType property.
    /// </summary>
    internal DbType dbType;

    /// <summary>
    /// The hidden member that stores the backing value of the Direction property.
    /// </summary>
    internal ParameterDirection direction;

    /// <summary>
    /// The value used when updating rows using a DataAdapter.
    /// </summary>
    internal bool nullMapping;

    /// <summary>
    /// The hidden member that stores the backing value of the SourceColumn property.
    /// </summary>
    internal string sourceColumn;

    /// <summary>
    /// The hidden member that stores the backing value of the Size property.
    /// </summary>
    internal Int32 size;

    /// <summary>
    /// The base name of this parameter.
    /// </summary>
    internal string baseName;

    /// <summary>
    /// Indicates whether the source accepts null values.
    /// </summary>
    internal bool sourceNullable;

    /// <summary>
    /// The hidden member that stores the backing value of the SourceVersion property.
    /// </summary>
    internal DataRowVersion sourceVersion;

    /// <summary>
    /// The hidden member that stores the backing value of the Value property.
    /// </summary>
    internal object value;

    /// <summary>
    /// Indicates whether or not the type was set explicitly.
    /// </summary>
    internal bool dbTypeSet;

    /// <summary>
    /// Constructor for the Parameter class.
    /// </summary>
    public ADOParameterImpl() {
      dbTypeSet = false;
    }

    /// <summary>
    /// The DbType of the parameter.
    /// </summary>
    internal DbType GetDbType() {

      return dbType;
    }
    internal void SetDbType(DbType value) {
      this.SetDbTypeWithFlag(value, true);
    }

    /// <summary>
    /// The flag records whether the type counts as explicitly chosen; passing false sets the type
    /// but leaves later values free to infer over it.
    /// </summary>
    internal void SetDbTypeWithFlag(DbType value, bool enter) {
      dbType = value;
      dbTypeSet = enter;
    }

    internal ParameterDirection GetDirection()
    {

      return direction;
    }
    internal void SetDirection(ParameterDirection value)
    {
      direction = value;
    }

    /// <summary>
    /// The value used when updating rows using a DataAdapter.
    /// </summary>
    internal bool GetNullMapping()
    {

      return nullMapping;
    }
    internal void SetNullMapping(bool value)
    {
      nullMapping = value;
    }

    /// <summary>
    /// The name of the source column
    /// </summary>
    internal string GetSourceColumn()
    {
      return sourceColumn;
    }
    internal void SetSourceColumn(string value)
    {
      sourceColumn = value;
    }

    /// <summary>
    /// The maximum size in bytes of the data within the column.
    /// </summary>
    internal int GetSize()
    {

      return size;
    }
    internal void SetSize(int value)
    {
      size = value;
    }

    /// <summary>
    /// The base name of the parameter.
    /// </summary>
    internal string GetBaseName()
    {
      return baseName;
    }
    internal void SetBaseName(string value)
    {
      baseName = value;
    }

    /// <summary>
    /// Indicating whether the source accepts null values.
    /// </summary>
    internal bool IsSourceNullable()
    {

      return sourceNullable;
    }
    internal void SetSourceNullable(bool value)
    {
      sourceNullable = value;
    }

    /// <summary>
    /// The DataRowVersion to use when loading Value.
    /// </summary>
    internal DataRowVersion GetSourceVersion()
    {

      return sourceVersion;
    }
    internal void SetSourceVersion(DataRowVersion value)
    {
      sourceVersion = value;
    }

    /// <summary>
    /// Gets an object that represents the Parameter.
    /// </summary>
    internal object GetValue()
    {

      return value;
    }

    /// <summary>
    /// Resets the parameter: clears the value, the name and the source column, and restores the default type, source version and direction.
    /// </summary>
    public override void ResetDbType() {
      // This resets more than the type: the value, name, source column, nullability, source
      // version and direction go back to their defaults too, but dbTypeSet is left as it was.
      this.value = null;
      this.dbType = DbType.Object;
      this.ParameterName = null;
      this.SourceColumn = null;
      this.IsNullable = true;
      this.SourceVersion = DataRowVersion.Current;
      this.Direction = ParameterDirection.Input;
    }

    /// <summary>
    /// Determines whether the given parameter name is a named parameter, that is, whether it starts with '@'.
    /// </summary>
    /// <param name="name">Name to check.</param>
    /// <returns><see langword="true"/> if the parameter name starts with '@', <see langword="false"/> otherwise.</returns>
    internal static bool IsNamedParameter(string name) {
      // Null or empty names throw instead of returning false.
      if (string.IsNullOrEmpty(name)) throw new ArgumentNullException("name"); else return name.StartsWith("@", StringComparison.OrdinalIgnoreCase);
    }

    #region Internals

    /// <summary>
    /// Returns the parameter name without its leading '@'.
    /// </summary>
    internal string GetParameterNameWithoutPrefix() {
        // Only a single leading '@' is removed; null and empty names come back unchanged.
        if (string.IsNullOrEmpty(ParameterName))
          return ParameterName;
        else if (ParameterName.StartsWith("@", StringComparison.OrdinalIgnoreCase))
          return ParameterName.Substring(1);
        else
          return ParameterName;
    }

    #endregion

      /// <summary>
      /// Stores the given object as the value and, unless the type was set explicitly, infers the DbType from it.
      /// </summary>
      /// <param name="obj">Object to be stored.</param>
    internal void SetValueInternal(object obj) {

      if (obj != null && obj is byte[]) {
        var arr = (byte[])obj;
        // A byte array longer than a set Size is cut down to it. With Size 4, a 10-byte array
        // keeps its first 4 bytes; with no Size set, the array is kept whole.
        if (size > 0 && arr.Length > size) {
          Array.Resize(ref arr, size);

          obj = arr;
        }
      }

    value = obj;

    // Inference runs only while dbTypeSet is false, so a type set through SetDbType is never
    // overwritten by a later value.
    if (!dbTypeSet) {
      if (obj == null)
      {
        dbType = DbType.Object;
      }
      else if (obj is Stream)
      {
        dbType = DbType.Binary;
      }
      else if (obj is byte[])
      {
        dbType = DbType.Binary;
        // Byte arrays are stored wrapped in an OutputStream rather than as the raw array, so
        // GetValue returns the wrapper in that case.
        value = new OutputStream(new MemoryStream((byte[])obj));
      }
      else
      {
        dbType = ParameterBinder.M(obj.GetType());
      }
    }
    }
  }

  #region Parameter Collection
  public abstract class ADOProviderFactoryImpl : DbProviderFactory {
    protected ADOProviderFactoryImpl() {
    }
  }

  #endregion
}
namespace Asn1Codec {
  #region Builder

  /// <summary>
  /// Define well known schema for schemas, added in ADO.NET 2.0.
  /// </summary>
  public class SchemaNames {
    public SchemaNames() {
    }

    /// <summary>
    /// Identifies the schema table that provides information about the data source, such as the database product name and version.
    /// </summary>
    public static readonly String DataSourceInformation = "DataSourceInformation";

    /// <summary>
    /// Identifies the schema table that provides information about the data types supported by the data source.
    /// </summary>
    public static readonly String DataTypes = "DataTypes";

    /// <summary>
    /// Identifies the schema table that provides information about the supported schema collections.
    /// </summary>
    public static readonly String MetaDataCollections = "MetaDataCollections";

    /// <summary>
    /// Identifies the schema table that provides information about the keywords that the data source reserves.
    /// </summary>
    public static readonly String ReservedWords = "ReservedWords";

    /// <summary>
    /// Identifies the schema table that provides information about the restrictions imposed by the data source.
    /// </summary>
    public static readonly String Restrictions = "Restrictions";

    /// <summary>
    /// Identifies the schema table that provides information about the properties supported by the data source.
    /// </summary>
    public static readonly String ConnectionProperties = "ConnectionProperties";

    /// <summary>
    /// Identifies the schema table that provides information about the tables in the data source.
    /// </summary>
    public static readonly String Tables = "Tables";

    /// <summary>
    /// Identifies the schema table that provides information about the columns in the data source.
    /// </summary>
    public static readonly String Columns = "Columns";

    /// <summary>
    /// Identifies the schema table that provides information about the views in the data source.
    /// </summary>
    public static readonly String Views = "Views";

    /// <summary>
    /// Identifies the schema table that provides information about the columns in the views of the data source.
    /// </summary>
    public static readonly String ViewColumns = "ViewColumns";

    /// <summary>
    /// Identifies the schema table that provides information about the procedures in the data source.
    /// </summary>
    public static readonly String Procedures = "Procedures";

    /// <summary>
    /// Identifies the schema table that provides information about the parameters of the procedures in the data source.
    /// </summary>
    public static readonly String ProcedureParameters = "ProcedureParameters";

    /// <summary>
    /// Identifies the schema table that provides information about the indexes in the data source.
    /// </summary>
    public static readonly String Indexes = "Indexes";

    /// <summary>
    /// Identifies the schema table that provides information about the columns in the indexes of the data source.
    /// </summary>
    public static readonly String IndexColumns = "IndexColumns";

    /// <summary>
    /// Identifies the schema table that provides information about the foreign keys in the data source.
    /// </summary>
    public static readonly String ForeignKeys = "ForeignKeys";
  }
  #endregion
}
