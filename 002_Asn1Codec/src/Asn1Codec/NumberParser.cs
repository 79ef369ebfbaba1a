/*
 * Maps each column of a SQL statement onto a position in a wrapped result set's row and reads
 * values through that mapping. The constructor builds the mapping once in LoadColumns from the
 * source's column metadata, so Source, Statement and the alias flag must already be set when it
 * runs. Next, Previous and Absolute pass through to the source and keep RowIndex in step with it,
 * and ReadColumn refuses to read while RowIndex is still -1. The paging members forward to the
 * source only when it implements IPageResult.
 */
using MelmeTro;
using EvdeFen.Sql;
namespace Asn1Codec
{
  /// <summary>
  /// Wraps a source result set for one statement. Each statement column either reads a position in
  /// the source row or, when it has no position, is evaluated here as a formula or constant. Source
  /// failures are rethrown as MIRORELException with the source's message text.
  /// </summary>
  public partial class NumberParser : ResultSetBase, IPageResult
  {
    /// <summary>
    /// May be null. Then GetRowsAffected returns -1, no source positions are mapped, and ReadColumn
    /// returns null.
    /// </summary>
    protected internal IResultSet Source;
    /// <summary>
    /// Holds one slot per statement column, in the same order as Statement.GetColumns(), so a
    /// column index selects its slot directly.
    /// </summary>
    protected internal ColumnSlot[] ColumnSlots;
    private bool useAlias;
    /// <summary>
    /// Chains with aliasLookup false, so general columns are matched by column name rather than by
    /// alias.
    /// </summary>
    public NumberParser(IResultSet source, SqlStatement statement, ApiServerConnectionBase connection) : this(source, 
    statement, connection, false)
    {
    }
    /// <summary>
    /// Is -1 until a move succeeds. Next adds one, Previous subtracts one, and Absolute sets it to
    /// the requested row.
    /// </summary>
    protected internal int RowIndex = -1;
    public NumberParser(IResultSet source, SqlStatement statement, ApiServerConnectionBase connection, bool aliasLookup) : 
    base(statement, connection, (BaseDataStatement)null)
    {
      // Both assignments must come before LoadColumns, which reads Source metadata and uses
      // useAlias to choose lookup keys.
      useAlias = aliasLookup;
      this.Source = source;
      LoadColumns();
    }
    public override void AddNextPageWatcher(INextPageWatcher watcher)
    {
      // Watchers go straight to the source. This wrapper keeps no watcher list of its own.
      this.Source.AddNextPageWatcher(watcher);
    }
    public override object GetColumnValue(int index)
    {
      // -99 is the sentinel for "no requested type". ReadColumn then takes the type from the
      // column's metadata.
      object value = ReadColumn(index, - 99);
      return value;
    }
    public override object GetScaledValue(int index, int dataType)
    {
      return ReadColumn(index, dataType);
    }
    public override bool Previous()
    {
      bool moved;
      try
      {
        // RowIndex changes only when the source reports a successful move, so a failed move leaves
        // the index where it was.
        moved = this.Source.Previous();
        if (moved)
        {
          RowIndex--;
        }
      }
      catch (System.Exception ex)
      {
        throw new MIRORELException("WrapperResultSet", MimeCodecException.GetExceptionText(ex));
      }
      return moved;
    }
    public override bool Next()
    {
      bool moved;
      try
      {
        moved = this.Source.Next();
        if (moved)
        {
          RowIndex++;
        }
      }
      catch (System.Exception ex)
      {
        throw new MIRORELException("WrapperResultSet", MimeCodecException.GetExceptionText(ex));
      }
      return moved;
    }
    public override bool Absolute(int row)
    {
      bool moved;
      try
      {
        moved = this.Source.Absolute(row);
        if (moved)
        {
          // This is an assignment, not a relative step: after Absolute(5) RowIndex is 5, and a
          // following Next makes it 6.
          RowIndex = row;
        }
      }
      catch (System.Exception ex)
      {
        throw new MIRORELException("WrapperResultSet", MimeCodecException.GetExceptionText(ex));
      }
      return moved;
    }
    public override void Close()
    {
      try
      {
        this.Source.Close();
      }
      catch (System.Exception ex)
      {
        throw new MIRORELException("WrapperResultSet", MimeCodecException.GetExceptionText(ex));
      }
    }
    public override int GetRecordCount()
    {
      // Returns RowIndex rather than a count kept by the source: -1 before any move, and 0 after
      // the first successful Next.
      return RowIndex;
    }
    public override int GetRowsAffected()
    {
      int rows;
      if (this.Source != null)
      {
        rows = this.Source.GetRowsAffected();
      }
      else
      {
        rows = - 1;
      }
      return rows;
    }
    public bool SetIndexWithinPage(int index)
    {
      bool result;
      // This member and the paging members below all forward to the source when it is an
      // IPageResult. Otherwise they throw MIRORELException naming the member.
      if ((object)this.Source is IPageResult)
      {
        result = ((IPageResult)(object)this.Source).SetIndexWithinPage(index);
      }
      else
      {
        System.Exception ex = new MIRORELException("WrapperResultSet", ErrorFactory2.Format("The method '{0}' is not supported yet.", new object[1]{"setIndexWithinPage"}));
        throw ex;
      }
      return result;
    }
    public void SetCacheSize(int size)
    {
      if ((object)this.Source is IPageResult)
      {
        ((IPageResult)(object)this.Source).SetCacheSize(size);
      }
      else
      {
        System.Exception ex = new MIRORELException("WrapperResultSet", ErrorFactory2.Format("The method '{0}' is not supported yet.", new object[1]{"setCacheSize"}));
        throw ex;
      }
    }
    public int GetRowsInPage()
    {
      int rows;
      if ((object)this.Source is IPageResult)
      {
        rows = ((IPageResult)(object)this.Source).GetRowsInPage();
      }
      else
      {
        System.Exception ex = new MIRORELException("WrapperResultSet", ErrorFactory2.Format("The method '{0}' is not supported yet.", new object[1]{"getRowsInPage"}));
        throw ex;
      }
      return rows;
    }
    public int GetCacheSize()
    {
      int size;
      if ((object)this.Source is IPageResult)
      {
        size = ((IPageResult)(object)this.Source).GetCacheSize();
      }
      else
      {
        System.Exception ex = new MIRORELException("WrapperResultSet", ErrorFactory2.Format("The method '{0}' is not supported yet.", new object[1]{"getCacheSize"}));
        throw ex;
      }
      return size;
    }
    public bool MoveToFirstPage()
    {
      bool result;
      if ((object)this.Source is IPageResult)
      {
        result = ((IPageResult)(object)this.Source).MoveToFirstPage();
      }
      else
      {
        System.Exception ex = new MIRORELException("WrapperResultSet", ErrorFactory2.Format("The method '{0}' is not supported yet.", new object[1]{"moveToFirstPage"}));
        throw ex;
      }
      return result;
    }
    public bool NextPage()
    {
      bool result;
      if ((object)this.Source is IPageResult)
      {
        result = ((IPageResult)(object)this.Source).NextPage();
      }
      else
      {
        System.Exception ex = new MIRORELException("WrapperResultSet", ErrorFactory2.Format("The method '{0}' is not supported yet.", new object[1]{"nextPage"}));
        throw ex;
      }
      return result;
    }
    public bool IsPagingSupport()
    {
      // Unlike the other paging members, this one returns false instead of throwing when the
      // source does not implement IPageResult.
      bool supported = (object)this.Source is IPageResult && ((IPageResult)(object)this.Source).IsPagingSupport();
      return supported;
    }
    private object ReadColumn(int index, int dataType)
    {
      // Reading before the first successful Next, Previous or Absolute is rejected.
      if (RowIndex == - 1)
      {
        throw new MIRORELException("WrapperResultSet", ErrorFactory2.Format("You must iterate through the result set and check for the next row before reading from it.", new object[0]));
      }
      SqlExpression column = Statement.GetColumns().Get(index);
      SqlColumnMeta meta = ((SqlColumn)(object)column).GetMetadata();
      if (meta == null || this.Source == null || RowIndex == - 1)
      {
        return null;
      }
      // The position was fixed by LoadColumns. A value above -1 means the column is read from the
      // source row, and -1 sends it to formula or constant evaluation.
      int position = ColumnSlots[index].GetPosition();
      object value = null;
      if (position > - 1)
      {
        try
        {
          // With no requested type the source is asked for the metadata's type. It falls back to
          // an untyped read when the column has no ColumnInfo.
          if (dataType == - 99)
          {
            ColumnInfo info = meta.GetInfo();
            if (info != null)
            {
              value = this.Source.GetValue(position, info.GetDataType());
            }
            else
            {
              value = this.Source.GetValue(position);
            }
          }
          else
          {
            value = this.Source.GetValue(position, dataType);
          }
        }
        catch (System.Exception ex)
        {
          throw new MIRORELException("WrapperResultSet", MimeCodecException.GetExceptionText(ex));
        }
      }
      else if (meta.Formula != null && meta.EvaluateFormula)
      {
        // The sentinel is swapped for the metadata type so that the comparison with returnType
        // below uses a real type.
        if (dataType == - 99)
        {
          ColumnInfo info = meta.GetInfo();
          if (info != null)
          {
            dataType = info.GetDataType();
          }
        }
        IFunction function = meta.Formula.GetFunction();
        int returnType;
        if (function != null)
        {
          // A DbFunction whose return type is predictable takes the column metadata's type instead
          // of its declared return type.
          returnType = function.GetReturnDataType();
          if (function is EvdeFen.Functions.DbFunction && ((EvdeFen.Functions.DbFunction)function).IsPredictableReturnDataType())
          {
            ColumnInfo info = meta.GetInfo();
            if (info != null)
            {
              returnType = info.GetDataType();
            }
          }
        }
        else
        {
          // Without a function the return type is fixed at 16, so any other requested type goes
          // through conversion.
          returnType = 16;
        }
        try
        {
          // The formula is evaluated against the source, not against a single value, which lets it
          // read other columns of the current row.
          value = meta.Formula.Evaluate(this.Source);
        }
        catch (System.Exception ex)
        {
          throw new MIRORELException("WrapperResultSet", MimeCodecException.GetExceptionText(ex));
        }
        try
        {
          ColumnInfo info = meta.GetInfo();
          // Conversion happens only for a requested type that differs from the formula's return
          // type. The value is formatted to a string, then parsed with the column's scale, or
          // with none when the column has no metadata.
          if (!(dataType == - 99 || dataType == returnType))
          {
            value = SqlValueConverter.Default.FormatAsString(value);
            int scale = info != null ? info.GetScale() : 0;
            value = SqlValueConverter.Default.ConvertValue((string)value, dataType, scale);
          }
        }
        catch (System.Exception ex)
        {
          // Conversion failures are tolerated only for types IsColumnIgnored accepts. For those
          // the message is logged when a connection exists and null is returned; any other type
          // rethrows.
          if (IsColumnIgnored(dataType))
          {
            if (Connection != null)
            {
              Connection.LogMessage(MimeCodecException.GetExceptionText(ex), 0);
            }
            return null;
          }
          throw ex;
        }
      }
      else if (meta.SqlConstant != null && meta.EvaluateConstant)
      {
        // The constant's string form is the input to conversion, so the column always receives a
        // value converted to the resolved type and scale.
        value = meta.SqlConstant.GetValueAsString((string)null);
        ColumnInfo info = meta.GetInfo();
        // -1 or -99 is replaced by the column's metadata type before converting.
        if (dataType == - 1 || dataType == - 99)
        {
          dataType = info.GetDataType();
        }
        int scale = info.GetScale();
        value = ReadState.ConvertValue((string)value, dataType, scale);
      }
      // Stays null when the column has no source position and neither a formula nor a constant is
      // set to be evaluated.
      return value;
    }
    public override int GetCurrentRow()
    {
      int row;
      // Only a PagedResultSet source reports a current row. This is independent of RowIndex, and
      // any other source gives -1.
      if ((object)this.Source is PagedResultSet)
      {
        row = ((PagedResultSet)(object)this.Source).GetCurrentRow();
      }
      else
      {
        row = - 1;
      }
      return row;
    }
    public override ResultSetBase Clone()
    {
      object copy = null;
      return (ResultSetBase)copy;
    }
    protected internal virtual void LoadColumns()
    {
      // Stays null when there is no source or its metadata is empty. Every slot then gets position
      // -1, and all columns fall back to local evaluation.
      ObjectHashtable positions = null;
      bool isJoin = Statement.IsJoinQuery();
      if (this.Source != null)
      {
        try
        {
          ColumnInfo[] metadata = this.Source.GetMetadata();
          if (metadata != null && metadata.Length > 0)
          {
            positions = new ObjectHashtable();
            int position = 0;
            for (int i = 0; i < metadata.Length; i++)
            {
              ColumnInfo info = metadata[i];
              // Aliases are lowercased here and every lookup key is lowercased too, so matching
              // ignores case.
              string alias = info.GetColumnAlias().ToLower();
              // In a join the key is qualified by table: InternalTableName first, then the
              // column's table alias, then the statement table's alias. For example, alias Name in
              // table C gives the key "c.name".
              if (isJoin)
              {
                string tableName = info.GetExtraInfo("InternalTableName");
                if (StringUtil.IsNullOrEmpty(tableName))
                {
                  tableName = info.GetTableAlias();
                  if (StringUtil.IsNullOrEmpty(tableName))
                  {
                    SqlTable table = Statement.GetTable();
                    tableName = table != null ? table.GetAlias() : null;
                  }
                }
                string key;
                if (StringUtil.IsNullOrEmpty(tableName))
                {
                  key = alias;
                }
                else
                {
                  key = tableName.ToLower() + "." + alias;
                }
                // When keys repeat, the first occurrence keeps its position. position still
                // advances for every metadata column, so the stored values stay equal to source
                // column indices.
                if (!positions.ContainsKey(key))
                {
                  positions.Put(key, position);
                }
              }
              else
              {
                if (!positions.ContainsKey(alias))
                {
                  positions.Put(alias, position);
                }
              }
              position++;
            }
          }
        }
        catch (System.Exception ex)
        {
          throw new MIRORELException("WrapperResultSet", MimeCodecException.GetExceptionText(ex));
        }
      }
      SqlTable statementTable = Statement.GetTable();
      ColumnSlots = new ColumnSlot[Statement.GetColumns().Size()];
      for (int i = 0; i < Statement.GetColumns().Size(); i++)
      {
        object found = null;
        SqlColumn column = Statement.GetColumns().Get(i);
        SqlColumnMeta meta = column.GetMetadata();
        string tableName = null;
        if (meta != null && meta.GetInfo() != null)
        {
          tableName = meta.GetInfo().GetExtraInfo("InternalTableName");
        }
        string columnName = column.GetColumnName();
        if (positions != null)
        {
          // A general column is looked up only when it is not evaluated locally as a formula.
          if (column is SqlGeneralColumn)
          {
            if (meta == null || !meta.EvaluateFormula || meta.Formula == null)
            {
              // The key is the alias or the column name depending on the constructor flag. A null
              // key leaves the column unmapped.
              string key = useAlias ? column.GetAlias() : column.GetColumnName();
              if (isJoin)
              {
                // For joins the key gets the same qualification used when building positions:
                // InternalTableName from the column's metadata, else its own table's alias, else
                // the statement table's alias.
                if (StringUtil.IsNullOrEmpty(tableName))
                {
                  SqlTable table = column.GetTable();
                  if (table == null)
                  {
                    table = statementTable;
                  }
                  if (table != null)
                  {
                    string tableAlias = table.GetAlias();
                    if (!StringUtil.IsNullOrEmpty(tableAlias))
                    {
                      key = tableAlias.ToLower() + "." + key;
                    }
                  }
                }
                else
                {
                  key = tableName.ToLower() + "." + key;
                }
              }
              if (key != null)
              {
                found = positions.Get(key.ToLower());
              }
            }
          }
          else if (column is SqlConstantColumn)
          {
            // Constant columns are matched by alias only and are never qualified by a table.
            string key = column.GetAlias();
            if (key != null)
            {
              found = positions.Get(key.ToLower());
            }
          }
          else if (column is SqlFormulaColumn)
          {
            // A formula column is read from the source when it has no formula or function, or when
            // its function is evaluated on the server. Other formula columns keep -1 and are
            // evaluated in ReadColumn.
            if (meta == null || meta.Formula == null || meta.Formula.GetFunction() == null || meta.Formula.GetFunction().IsEvaluatedOnServer())
            {
              string key = column.GetAlias();
              if (isJoin)
              {
                if (StringUtil.IsNullOrEmpty(tableName))
                {
                  // Formula columns fall back to the statement table's alias only. The column's
                  // own table is not consulted.
                  if (statementTable != null)
                  {
                    string tableAlias = statementTable.GetAlias();
                    if (!StringUtil.IsNullOrEmpty(tableAlias))
                    {
                      key = tableAlias.ToLower() + "." + key;
                    }
                  }
                }
                else
                {
                  key = tableName.ToLower() + "." + key;
                }
              }
              found = positions.Get(key.ToLower());
            }
          }
          else if (column is SqlSubQueryColumn)
          {
            string key = column.GetAlias();
            // Subquery columns are matched by their alias, unqualified, even in joins.
            found = positions.Get(key.ToLower());
          }
        }
        // No match leaves -1, which ReadColumn treats as "not in the source row".
        int slotPosition = - 1;
        if (found != null)
        {
          slotPosition = (int)found;
        }
        ColumnSlots[i] = new ColumnSlot(slotPosition, columnName);
      }
    }
    /// <summary>
    /// Stores the resolved source position in field a of an OutputWindow.CommandInfo and the column
    /// name in field y.
    /// </summary>
    protected internal class ColumnSlot
    {
      private OutputWindow.CommandInfo info = new OutputWindow.CommandInfo();
      public ColumnSlot(int position, string name)
      {
        info.a = position;
        info.y = name;
      }
      public int GetPosition()
      {
        return info.a;
      }
      /// <summary>
      /// Returns the name given to the constructor. LoadColumns passes GetColumnName(), not the
      /// alias.
      /// </summary>
      public string GetAlias2()
      {
        return info.y;
      }
    }
  }
}
