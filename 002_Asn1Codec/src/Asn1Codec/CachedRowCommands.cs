/*
 * Builds parameterized INSERT, UPDATE, DELETE and SELECT statements for the current table from a
 * result set's column metadata, and caches one command per statement kind. Each Get*Command call
 * builds its SQL and column list only the first time, then clears the command's parameters and
 * recomputes the row values through BindParameters. The SQL text, the commands and the bound
 * values live partly in fields and partly in the shared CommandBundle. Callers read the values
 * with GetRows after a Get*Command call, and ReleaseCommands disposes the commands so the next
 * call rebuilds them.
 */
namespace Asn1Codec {
  using System;
  using System.Text;
  using System.Data;
  using System.Data.Common;
  using EvdeFen.Sql;
internal sealed class CachedRowCommands
{
   private System.String insertSql;
   private System.String deleteSql;
   private System.Data.Common.DbCommand updateCommand;
   private System.Data.Common.DbCommand selectCommand;
   /// <summary>
   /// Each list holds result-set column ordinals in the order their placeholders appear in the
   /// matching SQL, so BindParameters can emit values in placeholder order.
   /// </summary>
   private TypedList<int>         insertColumns;
   private TypedList<int>         updateColumns;
   private TypedList<int>         deleteColumns;
   private TypedList<int>         selectColumns;
   private ColumnMapper              columnMapper;
   /// <summary>
   /// One-element array so BuildUpdateSql can report back whether the update statement fell back to
   /// a SELECT.
   /// </summary>
   private bool[]                selectOnly;
   /// <summary>
   /// Shared state: it holds the access context, the connection used to create commands, two of the
   /// four cached commands, the update and select SQL text, and the bound values list.
   /// </summary>
   private MelmeTro.help.odata.pg_publishauth_rst.CommandBundle commands;
   public CachedRowCommands (CacheDataAccess c)
   {
      this.commands = new MelmeTro.help.odata.pg_publishauth_rst.CommandBundle();

      this.commands.RequestContext = c;
      // The connection returned here creates every command and supplies the parameter prefix,
      // table name and identifier quoting.
      this.commands.RowMapper = c.GetConnection();
      this.commands.ResultItems = new TypedList<QueryParameter2>();

      selectOnly = new bool[1];
   }
   /// <summary>
   /// Disposes every cached command and nulls it, so the next Get*Command call rebuilds both the
   /// SQL and the column list from the result set it is given.
   /// </summary>
   public void ReleaseCommands()
   {
      if (this.commands.ReaderCommand != null){
         if(this.commands.ReaderCommand is System.IDisposable) ((System.IDisposable)this.commands.ReaderCommand).Dispose();
      }

      if (this.updateCommand != null){
         if(this.updateCommand is System.IDisposable) ((System.IDisposable)this.updateCommand).Dispose();
      }

      if (this.commands.WriterCommand != null){
         if(this.commands.WriterCommand is System.IDisposable) ((System.IDisposable)this.commands.WriterCommand).Dispose();
      }

      if (this.selectCommand != null){
         if(this.selectCommand is System.IDisposable) ((System.IDisposable)this.selectCommand).Dispose();
      }

      this.commands.ReaderCommand          = null;
      this.updateCommand          = null;
      this.commands.WriterCommand         = null;    
      this.selectCommand          = null;
   }
   
   /// <summary>
   /// True only when the last update statement built had no settable columns and became a SELECT;
   /// it is set only when the update command is first built.
   /// </summary>
   public bool HasChangedColumns()
   {
      return this.selectOnly[0];
   }

   /// <summary>
   /// Replaces the shared value list with one QueryParameter2 per ordinal in f, in list order. Each
   /// value is read from the mapper's parameters by column ordinal, and its DbType is cast from the
   /// column metadata.
   /// </summary>
   private void BindParameters(IResultSet c, TypedList<int> f)
   {
      this.commands.ResultItems.Clear();
          
      // The mapper is created once, for the table that is current on the first bind, and is then
      // reloaded from each result set.
      if (columnMapper == null) {
         columnMapper = new ColumnMapper(this.commands.RequestContext, this.commands.RequestContext.GetCurrentTable());
      }
      columnMapper.LoadFromResultSet(c);
      TypedList<QueryParameter2> values = columnMapper.GetParameters();
      for (int j = 0; j < f.GetCount(); j++){
         int         column   = f.Get(j);
         System.Data.DbType       dbType  = ResultSetHelper.GetDbType(c, column);
         this.commands.ResultItems.Add(new QueryParameter2(dbType, values.Get(column).GetParameterValue()));
      }      
   }

   public System.String GetInsertSql()
   {
      return this.insertSql;
   }

   public System.String GetUpdateSql()
   {
      return this.commands.CommandText;
   }

   public System.String GetDeleteSql()
   {
      return this.deleteSql;
   }

   public System.String GetSelectSql()
   {
      return this.commands.ConnectionString;
   }

   // Insert a cached row
   public System.Data.Common.DbCommand GetInsertCommand (IResultSet c)
   {
      // The SQL and ordinals come from the first result set seen; later calls reuse them and apply
      // the same ordinals to each new result set.
      if (this.commands.ReaderCommand == null)
      {
         insertColumns = new TypedList<int>();
         this.insertSql = BuildInsertSql(c, insertColumns);
         this.commands.ReaderCommand = this.commands.RowMapper.CreateCommand(this.insertSql, true);
      }

         // Only the command's own parameters are cleared; the row values go to the shared list
         // that GetRows returns.
         this.commands.ReaderCommand.Parameters.Clear();
         BindParameters(c, insertColumns);
      
      return this.commands.ReaderCommand;
   }


   // Update one or more cached rows
   public System.Data.Common.DbCommand GetUpdateCommand (IResultSet c) 
   {
      if (this.updateCommand == null)
      {
         updateColumns = new TypedList<int>();
         // Besides the SQL, this call sets selectOnly, which HasChangedColumns reports.
         this.commands.CommandText = BuildUpdateSql(c, updateColumns, selectOnly);
         
         this.updateCommand = this.commands.RowMapper.CreateCommand(this.commands.CommandText, true);
      }
         
      
         this.updateCommand.Parameters.Clear();
         BindParameters(c, updateColumns);
      
      return this.updateCommand;
   }

   // Delete cached rows
   public System.Data.Common.DbCommand GetDeleteCommand (IResultSet c) 
   {
      if (this.commands.WriterCommand == null)
      {
         deleteColumns = new TypedList<int>();
         this.deleteSql = this.BuildDeleteSql(c, deleteColumns);
         this.commands.WriterCommand = this.commands.RowMapper.CreateCommand(this.deleteSql, true);
      }
         
      
         this.commands.WriterCommand.Parameters.Clear();
         BindParameters(c, deleteColumns);
      
      return this.commands.WriterCommand;
   }

   // Select cached rows by their key columns
   public System.Data.Common.DbCommand GetSelectCommand (IResultSet c)
   {
      if (this.selectCommand == null)
      {
         selectColumns = new TypedList<int>();
         this.commands.ConnectionString = this.BuildSelectSql(c, selectColumns);

         // With no key columns the SQL is null, no command is created, and this method returns
         // null; while the command stays null, each call rescans the result set.
         if (this.commands.ConnectionString != null)
         {  
            this.selectCommand = this.commands.RowMapper.CreateCommand(this.commands.ConnectionString, true);
         }
      }

      if (this.selectCommand != null)
      {
            this.selectCommand.Parameters.Clear();
            BindParameters(c, selectColumns);   
      }

      return this.selectCommand;
      
   }

   /// <summary>
   /// Holds the values from the most recent Get*Command call, ordered to match that statement's
   /// placeholders.
   /// </summary>
   public TypedList<QueryParameter2> GetRows()
   {
      return this.commands.ResultItems;
   }

   // Build a parameterized query to select rows by their key columns.

   private System.String BuildSelectSql (IResultSet c, TypedList<int> f)
   {
      int length = ResultSetHelper.GetColumnCount(c);
      for (int i = 0; i < length; i++)
      {         
         if (ResultSetHelper.IsKeyColumn(this.commands.RequestContext, c, i))
         {
            f.Add(i);
         }
      }

      // Without key columns no WHERE clause can be formed, so null is returned instead of a
      // statement.
      if (f.GetCount() > 0)
      {
         System.Text.StringBuilder e = new System.Text.StringBuilder();
         string prefix = this.commands.RowMapper.GetParameterPrefix();
         e.Append("SELECT * FROM " + this.commands.RowMapper.GetTableName(this.commands.RequestContext.GetCurrentTable()) + " WHERE ");           

         int index = 0;
      
         for (int i = 0; i < f.GetCount(); i++)
         {
            if (i > 0) {
               e.Append(" AND ");
            }

            int j = f.Get(i);
            e.Append(ResultSetHelper.QuoteIdentifier(this.commands.RowMapper, ResultSetHelper.GetColumnAlias2(c, j)) + "=" + prefix + "p" + index ++);                  
         }
                  
         return e.ToString();
      }else
      {
         return null;
      }
   }

   // Build an update statement keyed on the primary key columns.
   // This statement could update multiple rows.
   private System.String BuildUpdateSql (IResultSet c, TypedList<int> f, bool[] j)
   {
      StringBuilder e = new System.Text.StringBuilder();

      // Cleared first so a previous true value does not survive a rebuild.
      j[0] = false;
      string prefix = this.commands.RowMapper.GetParameterPrefix();
      int index = 0;

      // determine which columns we can set
      e.Append("UPDATE " + this.commands.RowMapper.GetTableName(this.commands.RequestContext.GetCurrentTable()) + " SET ");
      bool isFirst = true;
      TypedList<int> keyColumns = new TypedList<int>();
      int length = ResultSetHelper.GetColumnCount(c);
      // Non-key columns become SET items and key columns are collected for the WHERE clause. For
      // columns 0=id (key), 1=name and 2=age, the result is "UPDATE T SET name = {prefix}p0, age =
      // {prefix}p1 WHERE id = {prefix}p2", and f becomes [1, 2, 0].
      for (int i = 0; i < length; i++)
      {
         if (ResultSetHelper.IsColumnExcluded(c, i))
         {
            continue;
         }
         if (ResultSetHelper.IsKeyColumn(this.commands.RequestContext, c, i))
         {
            keyColumns.Add(i);
         } else
         {
            if (!isFirst)
            {
               e.Append(", ");
            }

            e.Append(ResultSetHelper.QuoteIdentifier(this.commands.RowMapper, ResultSetHelper.GetColumnAlias2(c, i)) + " = " + prefix + "p" + index++);
            f.Add(i);
            isFirst = false;
         }   
      }

      // Thrown before any fallback, so a result set without key columns never produces an update
      // or a select.
      if (keyColumns.GetCount() == 0)
      {
         throw ErrorFactory2.Y("QueryException", "Primary keys are required to update cached rows.", new object[0]);
      }

      // if we cant set any, turn it into a select.
      if (isFirst)
      {
         // The placeholder counter is not reset, but nothing was written in SET, so the WHERE
         // placeholders still start at p0.
         j[0] = true;
         // Discards the "UPDATE ... SET " text before writing the SELECT prefix.
         e.Length = 0;
         e.Append("SELECT * FROM ");
         e.Append(this.commands.RowMapper.GetTableName(this.commands.RequestContext.GetCurrentTable()));
      }


      // write a where clause
      isFirst = true;
      e.Append(" WHERE ");
      for (int i = 0; i < keyColumns.GetCount(); i++)
      {
         if (!isFirst)
         {
            e.Append(" AND ");
         }

         int k = keyColumns.Get(i);
         e.Append(ResultSetHelper.QuoteIdentifier(this.commands.RowMapper, ResultSetHelper.GetColumnAlias2(c, k)) + " = " + prefix + "p" + index++);
         f.Add(k);
         isFirst = false;
      }

      return e.ToString();
   }

   // Build an insert statement to add new cached rows.

   private System.String BuildInsertSql(IResultSet c, TypedList<int> f)
   {
      int length = ResultSetHelper.GetColumnCount(c);

      StringBuilder e = new System.Text.StringBuilder();
      string prefix = this.commands.RowMapper.GetParameterPrefix();
      e.Append("INSERT INTO " + this.commands.RowMapper.GetTableName(this.commands.RequestContext.GetCurrentTable()) + " (");
      bool isFirst = true;
      // This loop writes the column names and the next loop writes the placeholders; both skip the
      // same excluded columns so names and values line up.
      for (int i = 0; i < length; i++)
      {
         if (ResultSetHelper.IsColumnExcluded(c, i))
            continue;

         if (!isFirst)
               e.Append(", ");
         isFirst = false;

         e.Append(ResultSetHelper.QuoteIdentifier(this.commands.RowMapper, ResultSetHelper.GetColumnAlias2(c, i)));         
      }

      e.Append(") VALUES (");

      for (int i = 0; i < length; i++)
      {
         if (ResultSetHelper.IsColumnExcluded(c, i))
            continue;

         // f starts empty from GetInsertCommand, so its count serves as the "not first" test for
         // the comma.
         if (f.GetCount() > 0)
               e.Append(", ");

         // Placeholders are named by column ordinal, so columns 0..2 give "VALUES ({prefix}p0,
         // {prefix}p1, {prefix}p2)" with f = [0, 1, 2].
         e.Append(prefix + "p" + i);
         f.Add(i);
      }

      e.Append(")");

      return e.ToString();
   }

   // Build a delete statement to remove cached rows.

   private System.String BuildDeleteSql(IResultSet c, TypedList<int> f)
   {
      int length = ResultSetHelper.GetColumnCount(c);

      StringBuilder e = new System.Text.StringBuilder();
      string prefix = this.commands.RowMapper.GetParameterPrefix();      
      e.Append("DELETE FROM " + this.commands.RowMapper.GetTableName(this.commands.RequestContext.GetCurrentTable()) + " WHERE ");

      int index = 0;
      bool isFirst = true;
      SqlStatement statement = this.commands.RequestContext.GetCurrentStatement();
      // For a SqlGetDeletedStatement every column enters the WHERE clause, not only the key
      // columns.
      bool isGetDeletedStatement = statement != null && statement is SqlGetDeletedStatement;
      for (int i = 0; i < length; i++)
      {
         if (ResultSetHelper.IsKeyColumn(this.commands.RequestContext, c, i) || isGetDeletedStatement)
         {
            if (!isFirst)
            {
               e.Append(" AND ");
            }
            e.Append(ResultSetHelper.QuoteIdentifier(this.commands.RowMapper, ResultSetHelper.GetColumnAlias2(c, i)) + " = " + prefix + "p" + index++);
            f.Add(i);
            isFirst = false;
         }
      }

      // Still true means no column was added, so there is no WHERE condition and the method throws
      // instead.
      if (isFirst)
      {
         throw ErrorFactory2.Y("QueryException", "Primary keys are required to update cached rows.", new object[0]);         
      }

      return e.ToString();     
   }
}
}
