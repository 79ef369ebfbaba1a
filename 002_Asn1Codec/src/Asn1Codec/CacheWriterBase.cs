/*
 * Streams rows from a provider result set into a target table through a parameterized insert
 * command run by a data adapter. A subclass supplies the insert text and BuildResult.
 * PrepareCommand builds the command plus a DataTable whose columns match its parameters. CacheRows
 * normalizes each value, may truncate strings, buffers the row and flushes the buffer through
 * FillTable every BatchLimit rows. With IsActive it opens its own transaction, commits every
 * Offset rows and at the end, and rolls back on failure; the returned RunStatus carries merged
 * counts, any error and the latest timestamp seen.
 */
using System;
using EvdeFen.Sql;
using dbops;
using System.Data;
using System.Data.Common;

namespace Asn1Codec
{
  // A class that stores information about a column and if it should be String truncated on write.
  sealed internal class ColumnOptions
  {
    /// <summary>
    /// Bit flags combined with OR into Flags; each is a distinct power of two, so HasFlag can test
    /// them independently.
    /// </summary>
    public const int None                = 0;
    public const int IsKey               = 1;
    public const int Truncate            = 2;
    public const int ReplaceInvalidDates = 4;

    public ColumnInfo Column;
    public ColumnInfo TargetColumn;
    public int Flags;

    public ColumnOptions(ColumnInfo providerField, ColumnInfo targetField, int behaviorFlags)
    {
      Column = providerField;
      TargetColumn = targetField;
      Flags = behaviorFlags;
    }
    /* Boolean check method for the current behavior of the operation. */
    public bool HasFlag(int flags)
    {
      // True when any bit of the mask is set. For example, Flags 3 with mask 2 gives 2 > 0, so
      // true; a mask of 0 always gives false.
      return (this.Flags & flags) > 0;
    }
  }

  /* Load command state object class. */
  abstract class CacheWriterBase
  {
    /// <summary>
    /// When true, CacheRows sets the adapter's UpdateBatchSize to BatchLimit; when false the
    /// adapter keeps its default batch size.
    /// </summary>
    protected bool Enabled;
    protected internal RealDbDataAccess DataAccess;
    protected internal ILogger Logger;

    /* Bulk cache the Provider's table into the target table using the provided column mapping. */
    public abstract RunStatus BuildResult(
      IResultSet providerResultSet,
      SqlTable targetTable,
      ColumnInfo[] targetColumnList,
      SyncOptions loadOptions
    );

    /* Build the insert command text for the target table. */
    protected internal abstract string BuildCommandText(
      SqlTable targetTable,
      ColumnInfo[] targetColumns
    );

    /* Constructor. */
    protected internal CacheWriterBase(RealDbDataAccess db, ILogger log)
    {
      this.DataAccess = db;
      this.Logger = log;
      this.Enabled = true;
    }
    public void SetEnabled(bool value)
    {
      this.Enabled = value;
    }
    /* Cache the provider rows into the target table through the insert command. */
    protected internal RunStatus CacheRows(
      DbCommand tgtTableInsertCommand,
      DataTable inputCachedData,
      IResultSet providerData,
      ColumnInfo[] targetColumnList,
      SyncOptions loadOptions
    )
    {
      RunStatus meta = new RunStatus();

      // BatchLimit is the number of rows buffered before each flush, and Offset is the number of
      // rows per commit.
      int transaction_medium_ops = loadOptions.BatchLimit;
      int transaction_big_ops = loadOptions.Offset;

      // The commit interval falls back to the batch limit when it is non-positive or not smaller.
      // With BatchLimit 500: Offset 0 gives 500, Offset 200 stays 200, Offset 800 gives 500.
      if (transaction_big_ops <= 0 || transaction_big_ops >= transaction_medium_ops)
        transaction_big_ops = transaction_medium_ops;

      object orig_metadata = providerData.GetMetadata();
      // Prefix names the timestamp column looked up in the provider metadata, and IsLocked is
      // passed as the ignore-case flag; a result of -1 turns off the max-timestamp tracking
      // further down.
      int check_timestamp_column_index = FindTimestampColumn((ColumnInfo[])orig_metadata, loadOptions.Prefix, loadOptions.IsLocked);  // Get only if valid.

      // If we are doing any kind of cloning, check for siplemented behaviors.
      bool truncate = false;  // Flag if we should truncate the StringData if they are too large.

      // Truncation is considered only when the mode asks for it and a target column list exists;
      // the factory's answer then sets the final flag.
      if (loadOptions.HasMode(ColumnOptions.Truncate) && targetColumnList != null && targetColumnList.Length > 0)
        truncate = DataAccess.GetDbFactory().CH();

      System.Data.Common.DbTransaction transaction = null;

      string provider_type_name = this.DataAccess.GetDbFactory().Cy();
      DbProviderFactory proxyFactory;
      // The adapter factory is found by appending "Factory" to the connection type name, except
      // for one provider name that maps to a fixed factory name.
      if(provider_type_name == "Community.CsharpSqlite.SQLiteClient.SqliteConnection")
        proxyFactory = System.Data.Common.DbProviderFactories.GetFactory("Community.CsharpSqlite.SQLiteClient.SqliteFactory01");
      else
        proxyFactory = System.Data.Common.DbProviderFactories.GetFactory(provider_type_name + "Factory");
      DbDataAdapter proxyAdapter = proxyFactory.CreateDataAdapter();
      proxyAdapter.InsertCommand = tgtTableInsertCommand;
      proxyAdapter.InsertCommand.CommandTimeout = loadOptions.IntervalSeconds;

      if (this.Enabled)
        proxyAdapter.UpdateBatchSize = transaction_medium_ops;

      // One value array, sized to the provider's column count, is refilled for every row before
      // that row is added to the buffer.
      object[] pdata = new object[((ColumnInfo[])orig_metadata).Length];
      // Created on first need. It marks each column already warned about, so each too-large
      // warning is logged at most once per column.
      bool[] int_check_invalid_field = null;

      int num_rows = 0;
      try
      {
        while (providerData.Next())
        {
          ++num_rows;
          // With a Label set, the run can be stopped from outside. A cleared flag for that label
          // throws, and the catch below turns this into a failed status.
          if (num_rows % 100 > 0 && loadOptions.Label != null && !ResultCacheManager.GetFlag(loadOptions.Label))
            throw new System.Exception("Operation interrupted.");

          // For more controlled transactions, use it. For bulk transactions, turn it off.
          if (loadOptions.IsActive)
          {
            // The transaction is opened lazily on the first row and again after each commit,
            // because CommitTransaction resets the reference to null.
            if (transaction == null)
            {
              // Create a transaction.
              transaction = this.BeginTransaction();

              if (proxyAdapter.InsertCommand != null)
                proxyAdapter.InsertCommand.Transaction = transaction;

              if (Logger != null)
                Logger.Log(RealDbDataAccess.VERBOSITY_INFO, "", RealDbExceptions.LocalizedMessage("Started transaction"));
            }
          }
          else
          {
            // Without IsActive, the insert joins the transaction that DataAccess provides; it is
            // assigned once and kept for later rows.
            if (proxyAdapter.InsertCommand.Transaction == null)
              proxyAdapter.InsertCommand.Transaction = DataAccess.GetDbTransaction();
          }

          TextBuilder tracedata = null;
          for (int i = 0; i < ((ColumnInfo[])orig_metadata).Length; ++i)
          {
            ColumnInfo source_col = ((ColumnInfo[])orig_metadata)[i];
            ColumnInfo target_col;
            object fdata = providerData.GetValue(i);

            try
            {
              // A value that fails normalization is logged and replaced by DBNull, so the row is
              // still written.
              fdata = NormalizeValue(fdata, source_col, loadOptions);
            }
            catch (System.Exception e)
            {
              if (this.Logger != null)
                this.Logger.Log(RealDbDataAccess.VERBOSITY_ERROR,
                    "", RealDbExceptions.LocalizedMessage(
                        "The value [{0}] for column [{1}] is not suitable for type: [{2}].",
                        fdata != null ? fdata.ToString() : "<NULL>",
                        source_col.GetColumnName(),
                        source_col.GetDataTypeName()
                    )
                );
              fdata = DBNull.Value;
            }

            // Truncation applies only to non-key columns whose type code is 16. The target column
            // is picked by the same index i, so targetColumnList must follow the provider
            // metadata's order.
            if (truncate && fdata != null && fdata != DBNull.Value && source_col.GetDataType() == 16 && !source_col.GetIsKey())
            {
              target_col = targetColumnList[i];
              if(((String)fdata).Length > target_col.GetColumnSize())
              {
                /* If we enabled logging, we will note truncation only once per column. */
                bool hardTruncation = false;
                // With the open Truncate flag, the string is cut to the target size; for example,
                // 14 characters into a size-10 column keep the first 10. Otherwise the value
                // passes unchanged and the warning says "may be".
                if(loadOptions.HasOpenFlag(ColumnOptions.Truncate))
                {
                  fdata = ((String)fdata).Substring(0, target_col.GetColumnSize());
                  hardTruncation = true;
                }
                if (this.Logger != null)
                {
                  if (int_check_invalid_field == null)
                    int_check_invalid_field = new bool[((ColumnInfo[])orig_metadata).Length];

                  if (!int_check_invalid_field[i])
                  {
                    int_check_invalid_field[i] = true;
                    this.Logger.Log(3, "", "Warning: The size of data for the column '" + target_col.GetColumnName()
                        + "' with size '" + ((String)fdata).Length + "' is too large for this column and " + (hardTruncation ? "is" : "may be") + " truncated.'");
                  }
                }
              }
            }

            // Builds one trace line per row for the log, putting a comma separator before every
            // column after the first.
            if (Logger != null)
            {
              if (tracedata == null)
                tracedata = new TextBuilder();
              else
                tracedata.Append(", ");

              tracedata.Append(RealDbExceptions.LocalizedMessage(
                  "[Parameter Column:{0}, DataType:{1}, Value:{2}]", 
                  source_col.GetColumnAlias(),
                  source_col.GetDataType(),
                  fdata)
                );
            }
            pdata[i] = fdata;
          }

          this.AddRow(inputCachedData, (ColumnInfo[])orig_metadata, pdata);

          // Check for invalid dates, this is just a warning.
          if (check_timestamp_column_index > -1)
          {
            // Reads the raw provider value again rather than the normalized one.
            object value = providerData.GetValue(check_timestamp_column_index);
            FlexDate d = null;

            if (value is FlexDate)
              d = (FlexDate)value;
            else
              if (value is DateTime)
                d = new FlexDate((DateTime)value);

            // Non-date values are only logged. A null value falls to the else branch and can leave
            // Progress null.
            if (d == null && value != null)
            {
              if (Logger != null)
                this.Logger.Log(RealDbDataAccess.VERBOSITY_INFO, "", "Can not collect the max time value from the invalid time check column.");
            }
            else
            {
              // Progress keeps the largest timestamp across all rows, compared with
              // FlexDate.CompareTo.
              if (meta.Progress == null)
                meta.Progress = d;
              else
                if (d != null && d.CompareTo(meta.Progress) > 0)
                  meta.Progress = d;
            }
          }

          if (loadOptions.Label != null)
            ResultCacheManager.IncrementCount(loadOptions.Label, 1);

          if (this.Logger != null)
            this.Logger.Log(RealDbDataAccess.VERBOSITY_INFO, "", RealDbExceptions.LocalizedMessage("Prepared Parameters: {0}.", tracedata.ToString()));

          // Flushes every BatchLimit rows; with 500 that happens at rows 500, 1000 and so on.
          // IsEnabled decides whether a flush error is kept in the status or thrown.
          if ((transaction_medium_ops > 0) && (num_rows % transaction_medium_ops) == 0)
            meta.Merge(this.FillTable(proxyAdapter, inputCachedData, loadOptions.IsEnabled));

          // Commits every Offset rows when this method owns the transaction; the next row then
          // opens a new one.
          if ((loadOptions.IsActive && (transaction_big_ops > 0)) && (num_rows % transaction_big_ops) == 0)
          {
            this.CommitTransaction(ref transaction);
            if (Logger != null)
              Logger.Log(RealDbDataAccess.VERBOSITY_INFO, "", RealDbExceptions.LocalizedMessage("Ended transaction"));
          }
        }

        // The final flush writes the remaining partial batch, and the closing commit follows it.
        RunStatus last = this.FillTable(proxyAdapter, inputCachedData, loadOptions.IsEnabled);
        meta.Merge(last);
        if (loadOptions.IsActive)
          this.CommitTransaction(ref transaction);

        // When IsEnabled kept the last flush error in the status, it is rethrown here so the catch
        // adds the row count and rolls back.
        if (last.Error != null)
          throw last.Error;
      }
      catch (System.Exception e)
      {
        // The message records how many rows had been read when the failure happened.
        TextBuilder write_error_message = new TextBuilder();

        write_error_message.Append("Failed to cache row [").Append((object)num_rows).Append("] ").Append(StringUtil.cP(e)).Append(MelmeTro.src.listSchemaColumns_mirorel.GetHostInfo(155, 'º'));

        meta.Error = new System.Exception(write_error_message.ToString(), e);

        if (Logger != null)
          Logger.Log(0, "", write_error_message.ToString() );

        // The open transaction is rolled back either way. When IsEnabled is set the error is
        // only stored in the returned status; otherwise it is rethrown.
        if (loadOptions.IsActive)
          this.RollbackTransaction(ref transaction);

        if (!loadOptions.IsEnabled)
        {
          throw meta.Error;
        }
      }
      finally
      {
        // Clean up memory ASAP.
        inputCachedData.Dispose();
        // The buffer and adapter are disposed on every path, including failure and rethrow.
        proxyAdapter.Dispose();
      }

      return meta;
    }
 
    /* Build the command for the insert. */
    protected internal virtual System.Data.Common.DbCommand PrepareCommand(
      SqlTable targetTable,
      ColumnInfo[] targetColumnList,
      out System.Data.DataTable inputCachedData
    )
    {
      // Pairs with CacheRows: the command and the out DataTable it returns are the ones CacheRows
      // fills and flushes.
      string command_string = this.BuildCommandText(targetTable, targetColumnList);

      if (Logger != null)
        Logger.Log(4, "", "Preparing statement: [" + command_string + "].");

      object rebuildOptions = this.DataAccess.GetRebuildOptions();
      DbCommand cmd = this.DataAccess.GetDbConnection().CreateCommand();
      cmd.CommandText = command_string;

      // The adapter does not write any command results back into the buffered rows.
      cmd.UpdatedRowSource = UpdateRowSource.None;
      
      inputCachedData = new DataTable();
      int j = 0;
      while (j < targetColumnList.Length)
      {
        ColumnInfo targetColumn = targetColumnList[j];  // This is target that has a mapping.
        DbParameter parameter = cmd.CreateParameter();

        // SourceColumn equals the DataTable column name, which binds each parameter to its
        // buffered column. Names run @p1, @p2 and so on (the third column gets "@p3") and are
        // converted to the provider's form through the rebuild options.
        parameter.SourceColumn = targetColumn.GetColumnAlias();
        parameter.ParameterName = new EvdeFen.Sql.SqlValueExpression("@p" + (j + 1)).GetValueAsNamedParameter((EvdeFen.Sql.RebuildOptions)rebuildOptions);

        cmd.Parameters.Add(parameter);
        // Columns are typed object, so any normalized value or DBNull fits. Their order matches
        // the parameter order and the value array order used in CacheRows.
        inputCachedData.Columns.Add(new System.Data.DataColumn(targetColumn.GetColumnAlias(), typeof(System.Object)));
        ++j;
      }

      return cmd;
    }

    /* Add a row to the cache set. */
    protected internal void AddRow(DataTable inputCachedData, ColumnInfo[] infoArray, object[] dataArray)
    {
      // Values are bound by position to the columns that PrepareCommand created.
      inputCachedData.Rows.Add(dataArray);
    }

    /* The to bulk cache the current cached dataset to the data adatapter as an insert. */
    protected internal RunStatus FillTable(
      System.Data.Common.DbDataAdapter proxyAdapter,
      DataTable inputCachedData,
      Boolean prviousEx
    )
    {
      RunStatus meta = new RunStatus();

      try
      {
        // Update runs InsertCommand for each added row and returns the number of affected rows.
        meta.Count = proxyAdapter.Update(inputCachedData);
      }
      catch (System.Exception e)
      {
        meta.Error = e;
        // When prviousEx is true the error is kept in the returned status; when it is false the
        // error is rethrown.
        if(!prviousEx)
          throw e;
      }
      finally
      {
        // The buffer is cleared even after a failure, so a failed batch is not sent again with the
        // next flush.
        inputCachedData.Rows.Clear();   // The data is has been processed -- we will not use the cache after this point.
      }
      return meta;
    }

    /* Transaction open. */
    protected internal System.Data.Common.DbTransaction BeginTransaction()
    {
      return this.DataAccess.GetDbConnection().BeginTransaction();
    }
    /* Transaction close. */
    protected internal void CommitTransaction(ref System.Data.Common.DbTransaction transaction)
    {
      // Accepts null. It resets the caller's variable so CacheRows opens a fresh transaction on
      // the next row.
      if (transaction != null)
      {
        transaction.Commit();
        transaction.Dispose();
      }
      transaction = null;
    }
    /* Roll back the current transaction. */
    protected internal void RollbackTransaction(ref System.Data.Common.DbTransaction transaction)
    {
      if (transaction != null)
      {
        transaction.Rollback();
        transaction.Dispose();
      }
      transaction = null;
    }

    /* Check the time stamp column and data. */
    protected internal int FindTimestampColumn(
      ColumnInfo[] targetColumnList,
      string timestampColumnName,
      bool ignoreCase
    )
    {
      int num = -1;
      if (timestampColumnName != null)
      {
        num = TableSql.FindColumnIndex(targetColumnList, timestampColumnName, ignoreCase);
        if (num > -1)
        {
          int dataType = targetColumnList[num].GetDataType();
          // Only type codes 5 and 6 count as date columns; any other type is logged and the index
          // becomes -1.
          if (dataType != 6 && dataType != 5)
          {
            if (this.Logger != null)
              this.Logger.Log(RealDbDataAccess.VERBOSITY_WARNING, "", "Unable to check timestamp value of the '" + timestampColumnName + "' column. It is not a valid datetime field.");
            num = -1;
          }
        }
      }
      return num;
    }

    /* Normalize timestamps for invalid dates in some database connections. */
    protected internal object NormalizeValue(object value, ColumnInfo columnInfo, SyncOptions loadOptions)
    {
      // Zero means no special handling; otherwise this passes the invalid-date replacement option,
      // with the column's type code, to DataAccess.NormalizeValue.
      int setup_nullify_invalid_dates = 0;
      // You can enable invalid dates setup - some DBs will crash if passed null as a date field.
      if (loadOptions.HasOpenFlag(ColumnOptions.ReplaceInvalidDates))
        setup_nullify_invalid_dates = RealDbDataAccess.NV_REPLACE_INVALID_DATES_WITH_NULL;

      return this.DataAccess.NormalizeValue(value, columnInfo.GetDataType(), setup_nullify_invalid_dates);
    }
  }
}
