namespace Asn1Codec {
	using System;
	using System.Collections;
	using MelmeTro;
	using EvdeFen.Sql;
  using System.Data.Common;

	/// <summary>
	/// A result set instantiated by the command to fulfill the query.
	/// It contains a collection of MIRORELItems, read one page at a time.
	/// </summary> 
	public partial class PagedResultSet : ResultSetBase, EvdeFen.Sql.INextPageWatcher, EvdeFen.Sql.IPageResult {
		//~ Constants ------------------------------------------------------------------------------

		private const int DataTypeBinary = 1;
		private const int BinaryDataTypeStream = 3;
		private const int DataTypeDate = 5;
		private const int DataTypeDateTime = 6;
		private const int DataTypeString = 16;
		private const int DataTypeTime = 17;

		/// <summary>
		/// Value returned in place of string columns once the row limit has been reached.
		/// </summary>
		private const string TrialPlaceholder = "N/A-Trial Version";

		//~ Instance fields ------------------------------------------------------------------------

		/// <summary>
		/// Current page number.  Note that this is 0-based.
		/// </summary>
		private int currentPage;

		/// <summary>
		/// Row limit taken from the connection; -1 means no limit.
		/// </summary>
		private int maxRows;

		/// <summary>
		/// The # of rows affected by an insert/update/delete.
		/// </summary>
		private int rowsAffected;
    
    /// <summary>
    /// Index of the current row in the page of rows as a 0-based value.  Note: -1 indicates
    /// that the current literal index position has not been set.
    /// </summary>
    protected internal int RowIndex;
    
    /// <summary>
    /// Watchers notified when a new page is read.
    /// </summary>
    protected internal TypedList<EvdeFen.Sql.INextPageWatcher> nextPageWatchers;

    /// <summary>
    /// Whether qualified column names are built from the table alias instead of the table name.
    /// </summary>
    private bool fromDataGrid;
		private IItemReader pageDataResult;

        private TableReplicator.CopyContext context;

        /// <summary>
        /// Creates an empty result set, used as the target when cloning.
        /// </summary>
        public PagedResultSet() {
            this.context = new TableReplicator.CopyContext();
            this.rowsAffected = -1;
            this.Position = 0;
            maxRows = -1;
            RowIndex = -1;
            this.currentPage = 0;

            nextPageWatchers = new TypedList<EvdeFen.Sql.INextPageWatcher>();
        }

		/// <summary>
		/// 
		/// </summary>
		/// <param name="items"></param>
		/// <param name="query">The original query statement.</param>
		/// <param name="conn">Reference to the parent connection.</param>
		/// <param name="metaData">Reference to the parent's metadata.</param>
		public PagedResultSet(TypedList<MelmeTro.MIRORELItem> items, SqlStatement query, ApiServerConnectionBase conn, BaseDataStatement metaData)
			: this(items, query, conn, metaData, -1, false, false, true) {
		}
		
    /// <summary>
		/// 
		/// </summary>
    /// <param name="items">Result set items.</param>
    /// <param name="query">The original query statement.</param>
    /// <param name="conn">Reference to the parent connection.</param>
    /// <param name="metaData">Reference to the parent's metadata.</param>
    /// <param name="rowsAffected">The # of rows affected by an insert/update/delete</param>
    /// <param name="trialFetchCaching">True if read pages should be cached for revisiting</param>
    /// <param name="qualifyColumnNames">Whether or not output column names should be qualified or not</param>
    /// <param name="fromDataGrid">Whether qualified names use the table alias</param>
    public PagedResultSet(TypedList<MelmeTro.MIRORELItem> items, SqlStatement query, ApiServerConnectionBase conn,
			BaseDataStatement metaData, int rowsAffected, bool trialFetchCaching,
      bool qualifyColumnNames, bool fromDataGrid)
      : base(query, conn, metaData) {
            this.context = new TableReplicator.CopyContext();
            this.rowsAffected = -1;
            this.Position = 0;
            maxRows = -1;
            RowIndex = -1;
            this.currentPage = 0;

            nextPageWatchers = new TypedList<EvdeFen.Sql.INextPageWatcher>();
			this.Items = items;

      this.rowsAffected = rowsAffected;
			// The row limit comes from the connection. Without a connection there is no limit.
			this.maxRows = conn == null ? -1 : conn.LogVerbosity;
			this.IsDirty = qualifyColumnNames;
			this.fromDataGrid = fromDataGrid;

			this.RowCount = -1;

      bool flag;
			int num = -1;
			this.context.Count = num;
			this.IsLoaded = false;

			this.RebuildColumnMap();

			flag = conn == null;
			if (!flag)
			{
				flag = !trialFetchCaching;
				if (!flag)
				{
					// The first page is cached right away, so MoveToFirstPage and Absolute(-1) can
					// return to it later.
					this.Cursor = new RowCursor();
					this.Cursor.Q(new CachedPage(this.context.Rows, this.Items));
				}
				// Cursor logging is switched on only at verbosity 5 or more and only when a log
				// file is set. The IItemReader constructor leaves IsLoaded at its default.
				this.IsLoaded = conn.GetVerbosity() >= 5 && !StringUtil.aR(conn.GetLogFile());
			}
		}

    /// <summary>
    /// 
    /// </summary>
    /// <param name="pageData"></param>
    /// <param name="query">The original query statement.</param>
    /// <param name="conn">Reference to the parent connection.</param>
    /// <param name="metaData">Reference to the parent's metadata.</param>
    /// <param name="rowsAffected">The # of rows affected by an insert/update/delete</param>
    /// <param name="trialFetchCaching">True if read pages should be cached for revisiting</param>
    /// <param name="qualifyColumnNames">Whether or not output column names should be qualified or not</param>
    /// <param name="fromDataGrid">Whether qualified names use the table alias</param>
    public PagedResultSet(IItemReader pageData, SqlStatement query, ApiServerConnectionBase conn,
			BaseDataStatement metaData, int rowsAffected, bool trialFetchCaching,
			bool qualifyColumnNames, bool fromDataGrid)
      : base(query, conn, metaData) {
            this.context = new TableReplicator.CopyContext();
            this.rowsAffected = -1;
            this.Position = 0;
            maxRows = -1;
            RowIndex = -1;
            this.currentPage = 0;

            nextPageWatchers = new TypedList<EvdeFen.Sql.INextPageWatcher>();
      this.pageDataResult = pageData;
			// The first page is taken from the reader at once. Later pages come from MoveNextPage
			// in getNextSetOfItems.
			this.Items = this.pageDataResult.GetRows();

      this.rowsAffected = rowsAffected;
			this.maxRows = conn == null ? -1 : conn.LogVerbosity;
			this.IsDirty = qualifyColumnNames;
			this.fromDataGrid = fromDataGrid;

			this.RowCount = -1;

      bool flag;
			int num = -1;
			this.context.Count = num;

			this.RebuildColumnMap();

			flag = conn == null;
			if (!flag)
			{
				flag = !trialFetchCaching;
				if (!flag)
				{
					this.Cursor = new RowCursor();
					this.Cursor.Q(new CachedPage(this.context.Rows, this.Items));
				}
			}
		}

    /// <summary>
    /// Add a reference to another result set watching to be notified when a new page is read.
    /// 
    /// This must be called for correct paging functionality to work when making a
    /// clone (serializable) version of the result set.
    /// </summary>
    /// <param name="newNextPageWatcher"></param>
    public override void AddNextPageWatcher(EvdeFen.Sql.INextPageWatcher newNextPageWatcher)
    {
      if (newNextPageWatcher == null)
      {
        return;
      }

      // A watcher is added only once, and null is ignored.
      if (!this.nextPageWatchers.Contains(newNextPageWatcher))
      {
        this.nextPageWatchers.Add(newNextPageWatcher);
      }
    }

    /// <summary>
    /// Move the cursor backwards one row.  Returns false when there are no items
    /// or the cursor is already on the first row of the page.
    /// </summary>
    public override bool Previous()
    {
      if (Items == null)
      {
        return false;
      }

      // Moving back stops at the start of the page. The cursor never moves back into an earlier
      // page.
      if (RowIndex > 0)
      {
        RowIndex--;
        return true;
      }

      return false;
    }

    /// <summary>
    /// Move the cursor forwards one row, reading the next page when the current one
    /// is exhausted.  Returns false when there are no items.
    /// </summary>
    public override bool Next()
    {
      if (this.IsLoaded)
      {
        int num = ((Items == null) ? 0 : Items.GetCount());
        Connection.LogMessage(string.Concat(new object[]
							{
								"QueryRS.Cursor: ",
								(RowIndex + 1),
								" of ",
								num
							}), 6);
      }

      if (Items == null)
      {
        return false;
      }

      // The index moves forward within the page first. Only on the last row does it fall through
      // to fetch or replay the next page.
      if (RowIndex < (Items.GetCount() - 1))
      {
        RowIndex++;
        return true;
      }

      return AdvanceToNextPage();
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="row"></param>
    /// <returns></returns>
    public override bool Absolute(int row)
    {
      // Row -1 on a result set that has cached pages rewinds to the first cached page rather than
      // only resetting the index.
      if ((Cursor != null) && (row == -1) && (Cursor.P() > 0))
      {
        return MoveToFirstPage();
      }

      if (row == -1)
      {
        // Without a page cache, rewinding is possible only while still on the first page.
        if (currentPage > 0)
        {
          return false;
        }

        currentPage = 0;
        Position = 0;
        RowIndex = -1;
      }

      // row is converted to an index within the current page. Example: Position 100 and row 105
      // give index 5. A row in an earlier page gives an index below -1 and throws.
      int index = row - Position;

      // An index of -1 is accepted and means "before the first row".
      if ((index >= -1) && (index < Items.GetCount()))
      {
        RowIndex = index;
        return true;
      }

      throw new MelmeTro.MIRORELException(
        "QueryResultSet", ErrorFactory2.a("Index out of range: The index must be between 1 and {0}.", new object[2]
							{
								0,
								Items.GetCount()
							}));
    }

    public override void Close()
    {
      this.context.Rows = null;
      this.Items = null;
      this.RowIndex = -1;
      this.Position = 0;

      Cursor = null;
      this.currentPage = 0;
      this.rowsAffected = -1;
      this.FreeBlobResources();

      if (pageDataResult != null)
      {
        pageDataResult.Reset();
      }

      base.Close();
    }

    public override int GetRecordCount()
    {
      // Position is the number of rows read in earlier pages
      // RowIndex is the current row number within the page of results, as an index
      return this.Position + this.RowIndex;
    }

    /// <summary>
    /// Method that returns a deep-copy clone of this result set.
    /// The next page watchers are not copied to the new clone.
    /// </summary>
    public override ResultSetBase Clone()
    {
			EvdeFen.Sql.INextPageWatcher clonedSet = new PagedResultSet();

      CopyStateTo((PagedResultSet)clonedSet);
      return (ResultSetBase)clonedSet;
    }

    public override int GetRowsAffected()
    {
      return (this.rowsAffected);
    }

    /// <summary>
    /// 
    /// </summary>
    public void OnNextPage()
    {
      for (int i = 0; i < nextPageWatchers.GetCount(); i++)
      {
        nextPageWatchers.Get(i).OnNextPage();
      }
    }

    /// <summary>
    /// Set the literal row index position within the result set.
    /// The row index is a 0-base value.  The current row index is -1
    /// if it has not been set.  
    /// The row index value cannot exceed the number of
    /// items in the result set.
    /// </summary>
    /// <param name="row">A 0-base value.</param>
    /// <returns>True if the row index is within the range of the result set.</returns>
    public bool SetIndexWithinPage(int row)
    {
      if ((row < -1) || (row >= this.GetRowsInPage()))
      {
        return false;
      }

      RowIndex = row;
      return true;
    }

    /// <summary>
    /// Sets the result set cache size to the specified number.  This value
    /// is only relevant if the connection works in paging mode.
    /// </summary>
    /// <param name="pageCacheSize"></param>
    public void SetCacheSize(int pageCacheSize)
    {
      if (Cursor != null)
      {
        Cursor.J(pageCacheSize);
      }
    }

    /// <summary>
    /// Gets the result set cache size.  This value is only relevant
    /// if the connection works in paging mode.
    /// </summary>
    /// <returns></returns>
    public int GetCacheSize()
    {
      if (Cursor != null)
      {
        return Cursor.h();
      }
      return 0;
    }

    /// <summary>
    /// Gets the number of rows in the current page.
    /// </summary>
    /// <returns></returns>
    public int GetRowsInPage()
    {
      if (Items != null)
      {
        return Items.GetCount();
      }
      return 0;
    }

    /// <summary>
    /// Move to the first page in the data source.  Result sets without
    /// a page cache do not support this.
    /// </summary>
    /// <returns></returns>
    public bool MoveToFirstPage()
    {
      // This is allowed only when a cursor exists and F() returns 0. Otherwise nothing changes and
      // false is returned.
      if ((Cursor == null) || (Cursor.F() != 0))
      {
        return false;
      }

      CachedPage pagingObj = (CachedPage)Cursor.P(0);

      this.context.Rows = pagingObj.Columns;
      Items = pagingObj.Rows;
      currentPage = 0;
      Position = 0;
      RowIndex = -1;

      return true;
    }

    /// <summary>
    /// Move to the next page in the data source.
    /// </summary>
    /// <returns>True if there is a next page available.</returns>
    public bool NextPage()
    {
      return AdvanceToNextPage();
    }

    /// <summary>
    /// 
    /// </summary>
    /// <returns>True if this result set supports paging and may be used on this result set.</returns>
    public bool IsPagingSupport()
    {
      return true;
    }

    /// <summary>
    /// Gets the current row item.
    /// </summary>
    /// <returns>MIRORELItem, or null if no current row item set</returns>
    public MelmeTro.MIRORELItem GetCurrentItem()
    {
      if ((Items == null))
      {
        return null;
      }
      if ((RowIndex == -1))
      {
        return null;
      }
      return Items.Get(RowIndex);
    }

    protected internal override void CopyStateTo(ResultSetBase paramCResultSet)
    {
      PagedResultSet clonedRS = (PagedResultSet)paramCResultSet;
      clonedRS.rowsAffected = rowsAffected;

      // The row list is copied into a new list, but the column map, the cursor and the items
      // themselves are shared with the original.
      clonedRS.Items = new TypedList<MelmeTro.MIRORELItem>();
      clonedRS.Items.AddRange(this.Items);

      clonedRS.context.Rows = this.context.Rows;
      clonedRS.RowIndex = RowIndex;
      clonedRS.Position = Position;
      clonedRS.Cursor = Cursor;
      clonedRS.currentPage = currentPage;

      base.CopyStateTo(paramCResultSet);
    }

    /// <summary>
    /// Rows already replaced by an empty list after the last page still hold RowIndex 0, so a read
    /// after Next returned false can fail when indexing that empty page.
    /// </summary>
    protected internal override object ReadValue(int iColumn, int targetType, int productTimeZoneID)
    {
      // check that the current row is set
      if (RowIndex == -1)
      {
        // error -- cannot return a column without first reading a row (need a record pointer set) 
        throw new MelmeTro.MIRORELException(
          "CBaseResultSet",
          ErrorFactory2.a("You must iterate through the result set and check for the next row before reading from it.", new object[0])
          );
      }

      EvdeFen.Sql.ISqlElement column = Statement.GetColumns().Get(iColumn);
      object metadata = (column as EvdeFen.Sql.SqlColumn).GetMetadata();
      object result;

      if (metadata is EvdeFen.Sql.SqlColumnMeta &&
        Items != null && Items.Get(this.RowIndex) != null)
      {
        EvdeFen.Sql.SqlColumnMeta columnMeta = (EvdeFen.Sql.SqlColumnMeta)metadata;

        ColumnSlot mapping = this.context.Rows[iColumn];
        int indexInRecord = mapping.ValueIndex;
        string propValue = null;		// may be null

        MelmeTro.MIRORELItem currentItem = Items.Get(this.RowIndex);

        // Once the rows read so far reach maxRows, string reads of non-key columns return the
        // placeholder instead of the stored value. Example: with maxRows 10, a read at record
        // count 10 or more is masked.
        if ((this.maxRows != -1) && (this.GetRecordCount() >= this.maxRows) && (targetType == DataTypeString) &&
            !columnMeta.GetInfo().GetIsKey())
        {
          propValue = TrialPlaceholder;
          // When the column is narrower than the placeholder, the text is cut to one character
          // less than the column size. Example: a column size of 8 gives the first 7 characters. A
          // column size of 0 would make Substring throw.
          if (columnMeta.GetInfo().GetColumnSize() < TrialPlaceholder.Length)
          {
            propValue = TrialPlaceholder.Substring(0, columnMeta.GetInfo().GetColumnSize() - 1);
          }
        }
        else if (indexInRecord > -1)
        {
          ArrayList valueList = (ArrayList)((AttributeItem)(object)currentItem).GetValues();
          // A value list shorter than the mapped index leaves the value null rather than throwing.
          if (valueList.Count > indexInRecord)
          {
            propValue = (string)valueList[indexInRecord];
          }
        }
        else if (!currentItem.IsVectorItem())
        {
          // pull by the parsed member name in case there are invalid attribute
          // name characters in returned items.
          propValue = ((AttributeItem)(object)currentItem).GetNode().ResolveAttributeValue(mapping.Value, true);
        }

        if (columnMeta.Formula != null && columnMeta.EvaluateFormula)
        {
          try
          {
            int returnDataType = -99;
            if (columnMeta.Formula.GetFunction() != null)
            {
              returnDataType = (columnMeta.Formula.GetFunction().GetReturnDataType());
            }
            object fnResult = (columnMeta.Formula.Evaluate(currentItem));

            // When the formula already returns the requested type, its result is returned
            // unchanged and no conversion is done.
            if (returnDataType == targetType)
            {
              return (fnResult);
            }

            propValue = WriteState.Y(fnResult);
          }
          catch (System.Exception ex)
          {
            throw new MelmeTro.MIRORELException("", MimeCodecException.GetExceptionText(ex));
          }
        }
        else if ((columnMeta.SqlConstant != null) && (columnMeta.EvaluateConstant == true))
        {
          propValue = columnMeta.SqlConstant.GetValueAsString(null);
        }

        // now convert the string value to the actual value the user requested
        EvdeFen.Sql.ColumnInfo info = columnMeta.GetInfo() as EvdeFen.Sql.ColumnInfo;

        if (targetType == DataTypeBinary)
        {
          if ((info.GetDataType() == DataTypeBinary) && (info.GetBinaryDataType() == BinaryDataTypeStream))
          {
            BinaryDataHandler dsData = this.Options == null ? null : this.Options.GetBinaryHandler();

            if (dsData != null)
            {
              return (this.ReadBinaryValue(dsData, info, iColumn, propValue));
            }
          }
        }

        try
        {
          if (targetType == DataTypeString)
          {
            if (info != null)
            {
              int dataType = info.GetDataType();
              switch (dataType)
              {
                case DataTypeDateTime:
                  if (StringUtil.rg(info.GetExtraInfo("useIndependentTime"), false))
                  {
                    result = ReadState.Y((FlexDate)WriteState.l(propValue, dataType, productTimeZoneID, false));
                  }
                  else
                  {
                    result = ReadState.Y((FlexDate)WriteState.l(propValue, dataType, productTimeZoneID));
                  }
                  break;

                case DataTypeDate:
                  result = ReadState.l((FlexDate)WriteState.l(propValue, dataType, productTimeZoneID), "yyyy-MM-dd");
                  break;

                case DataTypeTime:
                  FlexDate timeValue = (FlexDate)WriteState.l(propValue, dataType, productTimeZoneID);
                  // Milliseconds are shown only when GetDayOfWeek on the parsed value is greater
                  // than 0.
                  result = ReadState.l(timeValue, timeValue.GetDayOfWeek() > 0 ? "HH:mm:ss.fff" : "HH:mm:ss");
                  break;

                case DataTypeBinary:
                  result = propValue;
                  break;

                default:
                  result = ReadState.Y(WriteState.l(propValue, dataType, productTimeZoneID));
                  break;
              }
              return result;
            }
          }
          else if (((targetType == DataTypeDate) || (targetType == DataTypeDateTime) || (targetType == DataTypeTime)))
          {
            if (info != null)
            {
              // An empty date value becomes the minimum date when the connection asks for it or
              // the column is not nullable. Otherwise it becomes null.
              if (propValue == null || propValue == "")
              {
                if (this.Connection.GetConnectionBool("MinimumDateTime", false))
                {
                  return new FlexDate(1, 1, 1, 0, 0, 0, 0);
                }
                else if (info.GetIsNullable())
                {
                  return null;
                }
                else
                {
                  return new FlexDate(1, 1, 1, 0, 0, 0, 0);
                }
              }

              int dataType = info.GetDataType();
              bool useIndependentTime = false;
              if (dataType == DataTypeDateTime)
              {
                useIndependentTime = StringUtil.rg(info.GetExtraInfo("useIndependentTime"), false);
              }
              if (useIndependentTime)
              {
                return WriteState.l(propValue, dataType, productTimeZoneID, false);
              }
              if ((dataType == DataTypeDate) || (dataType == DataTypeDateTime) || (dataType == DataTypeTime))
              {
                return WriteState.l(propValue, dataType, productTimeZoneID);
              }
            }
          }
          return WriteState.l(propValue, targetType, productTimeZoneID);
        }
        catch (System.Exception ex)
        {
          // Conversion failures are logged and turned into null only for target types that
          // IsColumnIgnored accepts. All others are rethrown.
          if (IsColumnIgnored(targetType))
          {
            if (this.Connection != null)
            {
              this.Connection.LogMessage(MimeCodecException.GetExceptionText(ex), 0);
            }
            return null;
          }
          else
          {
            throw ex;
          }
        }
      }
      return null;
    }

    //~ Methods ********************************************************************************


    /// <summary>
    /// 
    /// </summary>
    /// <returns></returns>
    internal TypedList<MelmeTro.MIRORELItem> GetRows()
    {
      return Items;
    }
    /// <summary>
    /// 
    /// </summary>
    /// <param name="newItems"></param>
    internal void SetRows(TypedList<MelmeTro.MIRORELItem> newItems)
    {
      this.Items = newItems;
    }

    /// <summary>
    /// Returns the current # of rows in the resultset
    /// </summary>
    /// <returns></returns>
    public override int GetCurrentRow()
    {
      return Items == null ? 0 : Items.GetCount();
    }

    /// <summary>
    /// Use to calculate the column mappings for the first row.
    /// </summary>
    protected internal void RebuildColumnMap()
    {
      ICollection propNames = null;
      // Attribute indexes are used only when the first row is a vector item. Otherwise every
      // column is resolved by member name.
      if ((Items != null) && (Items.GetCount() > 0) && ((AttributeItem)(object)Items.Get(0)).IsVectorItem())
      {
        propNames = ((AttributeItem)(object)Items.Get(0)).GetKeyIndex();
      }

      if (Statement == null)
      {
        // no metadata available
        this.context.Rows = (new ColumnSlot[0]);
        return;
      }

      this.context.Rows = new ColumnSlot[Statement.GetColumns().Size()];

      bool flag = Statement.IsJoinQuery();
      for (int i = 0; i < Statement.GetColumns().Size(); i++)
      {
        ColumnSlot mapping = new ColumnSlot();
        EvdeFen.Sql.SqlColumnMeta columnMeta = Statement.GetColumns().Get(i).GetMetadata();

        System.IComparable iPropEntry;

        if ((propNames != null) && (columnMeta.OriginalName != null))
        {
          // On join queries without qualified names, fields are looked up as table (or alias) dot
          // column. Formula columns use the bare name.
          if (!this.IsDirty && flag && (columnMeta.Formula == null))
          {
            string qualifiedPropEntry = string.Concat(this.fromDataGrid
              ? columnMeta.GetInfo().GetTableAlias()
              : columnMeta.GetInfo().GetTableName(),
              ".", columnMeta.OriginalName);

            iPropEntry = MelmeTro.includes.infoModal_rst.GetPathPart<string>(qualifiedPropEntry, 115, 68);
          }
          else
          {
            iPropEntry = MelmeTro.includes.infoModal_rst.GetPathPart<string>(columnMeta.OriginalName, 4, 51);
          }

          System.Collections.Hashtable propTable = (System.Collections.Hashtable)propNames;
          object num = null;
          // The processed name is tried first, then the original column name. When neither is
          // found, the slot falls back to -1.
          if (propTable.ContainsKey(iPropEntry as string))
          {
            num = propTable[iPropEntry as string];
          }
          else if (propTable.ContainsKey(columnMeta.OriginalName))
          {
            num = propTable[columnMeta.OriginalName];
          }
          if (num != null)
          {
            mapping.ValueIndex = (int)num;
          }
          else
          {
            mapping.ValueIndex = -1;
          }
        }
        else
        {
          // if property name lookup by attribute is not supported
          // look up by the member name instead.
          mapping.ValueIndex = -1;
          
          string propName;
          if (flag == true)
          {
            // When the column has no table name, the statement's single table name is used for the
            // qualified member name.
            String tmpColTable = columnMeta.GetInfo().GetTableName();
            if (tmpColTable == null)
            {
              EvdeFen.Sql.ISqlCloneable tmpTable = this.Statement.GetTable();
              if (tmpTable is EvdeFen.Sql.SqlTable)
              {
                tmpColTable = ((EvdeFen.Sql.SqlTable)tmpTable).GetName();
              }
            }
            propName = string.Concat(tmpColTable,
              ".", columnMeta.OriginalName);
          }
          else
          {
            propName = columnMeta.OriginalName;
          }
          if (propName != null)
          {
            propName = StringUtil.Unquote(propName, true);

            // When the name cannot be parsed, OriginalName is rewritten on the shared column
            // metadata and parsed again, so the change is visible outside this result set.
            if ((columnMeta is EvdeFen.Sql.SqlColumnMeta) && ((mapping.Value = Utilities2.ParseEndpoint(propName)) == null))
            {
              columnMeta.OriginalName = StringUtil.aF(columnMeta.OriginalName);
              mapping.Value = Utilities2.ParseEndpoint(columnMeta.OriginalName);
            }
          }
        }

        this.context.Rows[i] = mapping;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <returns></returns>
    private bool AdvanceToNextPage()
    {
      // currentPage is incremented even when no further page exists, so after the end it points
      // one past the last page.
      this.currentPage++;

      // Pages already cached by the cursor are replayed instead of being fetched again. Position
      // grows by the size of the page being left, as on the fetch path.
      if ((this.Cursor != null) && ((this.currentPage < this.Cursor.P())))
      {
        CachedPage pagingObj = (CachedPage)this.Cursor.P(this.currentPage);

        this.Position += (Items == null ? 0 : Items.GetCount());
        this.context.Rows = pagingObj.Columns;
        Items = pagingObj.Rows;
        this.RowIndex = 0;
        return true;
      }
      else
      {
        TypedList<MelmeTro.MIRORELItem> nextSetOfItems = getNextSetOfItems();
        if ((nextSetOfItems == null) || (nextSetOfItems.GetCount() == 0))
        {
          // no more objects available
          this.Items = new TypedList<MelmeTro.MIRORELItem>();
          this.RowIndex = 0;
          return false;
        }
        else
        {
          // Position grows by the size of the page being left before Items is replaced, so it
          // always counts the rows in earlier pages. Example: pages of 50 and 50 give Position 100
          // on the third page.
          this.Position += (Items == null ? 0 : Items.GetCount());
          Items = nextSetOfItems;
          // Each new page gets its own column map from its first row, because the field layout can
          // differ between pages. The map must be rebuilt before the page is cached below.
          this.RebuildColumnMap();
          this.RowIndex = 0;

          if (this.Cursor != null)
          {
            this.Cursor.Q(new CachedPage(this.context.Rows, Items));
          }

          return true;
        }
      }
    }

    /// <summary>
    /// Return the next page of the result data, if that data
    /// is available.
    /// </summary>
    /// <returns>null or 0 size dataset if no more rows are available</returns>
    private TypedList<MelmeTro.MIRORELItem> getNextSetOfItems()
    {
      if (this.pageDataResult == null)
      {
        return null;
      }

      try
      {
        // Trigger any registered next page watchers
        if (pageDataResult.MoveNextPage())
        {
          // Watchers are notified only when a new page is actually read, not when a cached page is
          // replayed.
          for (int i = 0; i < nextPageWatchers.GetCount(); i++)
          {
            nextPageWatchers.Get(i).OnNextPage();
          }
          return pageDataResult.GetRows();
        }
        else
        {
          return null;
        }
      }
      catch (System.Exception e)
      {
        // Read failures are logged and rethrown, so a fetch error ends paging instead of looking
        // like the end of data.
        this.Connection.LogMessage("Error: " + StringUtil.cP(e), 0);
        throw new MelmeTro.MIRORELException("", MimeCodecException.GetExceptionText(e));
      }
    }

    /// <summary>
    /// Reads the binary content of a column, caching it for the current row.
    /// </summary>
    /// <param name="meta"></param>
    /// <param name="colInfo"></param>
    /// <param name="columnIndex"></param>
    /// <param name="propValue"></param>
    /// <returns></returns>
    private object ReadBinaryValue(BinaryDataHandler meta, EvdeFen.Sql.ColumnInfo colInfo, int columnIndex, string propValue)
    {
      object dataObject;
      // The cached values are reused only while RowCount matches the current record count, so
      // moving to another row rebuilds the array and drops values cached for the previous row.
      if ((this.context.Values != null) && (this.RowCount == this.GetRecordCount()))
      {
        dataObject = this.context.Values[columnIndex];

        if (dataObject is byte[])
        {
          return dataObject;
        }

        // DBNull marks a column already read as having no content, so the handler is not called
        // again for that column on the same row.
        if (dataObject == (object)System.DBNull.Value)
        {
          return null;
        }
      }
      else
      {
        this.context.Values = new object[GetColumnCount()];
      }

      object item = RowFactory.i();
      ((MelmeTro.MIRORELItem)item).SetAttr("Value", propValue);

      dataObject = meta.MapColumn(this.Connection, colInfo, ((MelmeTro.MIRORELItem)item));

      this.RowCount = this.GetRecordCount();
      this.context.Count = columnIndex;

      if (dataObject != null)
      {
        System.IO.MemoryStream os = new System.IO.MemoryStream();

        OutputStream instream = (OutputStream)dataObject;
        {
          // The stream is copied in 1024-byte chunks until a read returns 0 or less. The whole
          // content ends up in memory as one array.
          byte[] bytes = new byte[1024];
          int numBytesRead;

          while ((numBytesRead = instream.n(bytes, 0, 1024)) > 0)
          {
            os.Write(bytes, 0, numBytesRead);
          }

          instream.y();
        }

        dataObject = os.ToArray();
      }

      // A null result is stored as DBNull so the next read on this row can tell "read, empty" from
      // "not yet read" (a plain null).
      this.context.Values[columnIndex] = (dataObject == null ? (System.Object)System.DBNull.Value : dataObject);

      return dataObject;
    }

    /// <summary>
    /// 
    /// </summary>
    private void FreeBlobResources()
    {
      // Failures while releasing are ignored, and Settings is cleared in any case.
      if (this.Settings != null)
      {
        try
        {
          this.Settings.y();
        }
        catch (System.Exception)
        {
          // ignored
        }
        finally
        {
          this.Settings = null;
        }
      }

      this.RowCount = -1;
      this.context.Count = -1;
      this.context.Values = null;
    }

    //~ Inner Classes **************************************************************************

    /// <summary>
    /// 
    /// </summary>
    internal sealed class ColumnSlot
    {
      //~ Instance fields ------------------------------------------------------------------------

      /// <summary>
      /// The index into the Properties array that holds the column value.  If -1, then the
      /// dynamic value is required.
      /// </summary>
      public int ValueIndex;

      /// <summary>
      /// The DB member name used to extract the value.
      /// </summary>
      public ParseState Value;
    }

    /// <summary>
    /// 
    /// </summary>
    internal sealed class CachedPage : ItemEntry
    {
      //~ Instance fields ********************************************************************

      /// <summary>
      /// Column mapping properties.
      /// </summary>
      public ColumnSlot[] Columns;
      public TypedList<MelmeTro.MIRORELItem> Rows;

      //~ Constructors -----------------------------------------------------------------------

      /// <summary>
      /// 
      /// </summary>
      /// <param name="mappings"></param>
      /// <param name="rowItems"></param>
      public CachedPage(ColumnSlot[] mappings, TypedList<MelmeTro.MIRORELItem> rowItems)
      {
        this.Columns = mappings;
        this.Rows = rowItems;
        // The row count is captured here, so it stays valid after ReleasePage drops the rows.
        this.R = rowItems.GetCount();
      }

      //~ Methods --------------------------------------------------------------------------------

      /// <summary>
      /// 
      /// </summary>
      /// <returns></returns>
      public override int GetPageRowCount()
      {
        return this.R;
      }

      /// <summary>
      /// 
      /// </summary>
      public override void ReleasePage()
      {
        this.Rows = null;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    internal sealed class BinaryBuffer
    {
      internal byte[] Data;
      internal long Length;

      internal BinaryBuffer()
      {
      }
    }
  }
}
