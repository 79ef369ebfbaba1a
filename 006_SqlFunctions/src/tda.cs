namespace SqlFunctions {

    internal abstract class PagedJoinQuery<TResult> : QueryBase, QueryNode2 {

	#region Fields

	/// <summary>
	/// Sequence number of the last row fetched from the current result.
	/// </summary>
	private int fetchedRowCount;

	/// <summary>
	/// The query result opened over the table.
	/// </summary>
	private TResult result;

	/// <summary>
	/// The table owns the join node.
	/// </summary>
	private EvdeFen.Sql.SqlTable table;

	/// <summary>
	/// The <code>JoinType</code> instance.
	/// </summary>
	private EvdeFen.Sql.JoinType joinType;

	/// <summary>
	/// The join condition of this join node.
	/// </summary>
	private ColumnSource joinCondition;

	/// <summary>
	/// Marked rows of the outer side that found a match,
	/// used in left or full join.
	/// </summary>
	private System.Collections.Generic.Dictionary<int, object> matchedOuterRows;

	/// <summary>
	/// Marked rows of the inner side that found a match,
	/// used in right or full join.
	/// </summary>
	private System.Collections.Generic.Dictionary<int, object> matchedInnerRows;

	/// <summary>
	/// The row buffer of unmatched rows of the outer side.
	/// </summary>
	private GroupedEntryIndex unmatchedOuterRows;

	/// <summary>
	/// Number of rows fetched in each fetching when the result is not paged.
	/// </summary>
	private int pageSize;

	/// <summary>
	/// Maximum number of rows collected in the result of each retrieving operation.
	/// </summary>
	private int maxResultRows;

	/// <summary>
	/// Flag of whether the join conditions contain keys or lazy columns.
	/// </summary>
	private bool isKeyedJoin;

	/// <summary>
	/// Flag of whether the fetching should start again from the first row.
	/// </summary>
	private bool resetRequested;

	/// <summary>
	/// Flag of whether any lazy column refers to an evaluated expression.
	/// </summary>
	private bool hasReferencedKeys;

	/// <summary>
	/// Flag of whether the last retrieving stopped before the result was exhausted.
	/// </summary>
	private bool stoppedEarly;

	/// <summary>
	/// Flag of whether the result has just been opened and no row was fetched yet.
	/// </summary>
	private bool freshlyOpened;

	/// <summary>
	/// The row cache of the binding source for this table.
	/// </summary>
	private ComparerStore<BaseQueryNode, FlaggedColumns> rowCache;

	/// <summary>
	/// The columns projected by the query of this node.
	/// </summary>
	private EvdeFen.Sql.ColumnInfo[] retrievedColumns;

	/// <summary>
	/// The columns projected by the preceding nodes.
	/// </summary>
	private EvdeFen.Sql.ColumnInfo[] parentColumns;

	/// <summary>
	/// The join conditions of the binding source.
	/// </summary>
	private ExpressionList<ColumnSource> conditions;

	/// <summary>
	/// The first key expression of the inner side.
	/// </summary>
	private ColumnSource innerKey;

	/// <summary>
	/// The remaining key expressions of the inner side.
	/// </summary>
	private ExpressionList<ColumnSource> innerKeyTerms;

	/// <summary>
	/// The first key expression of the outer side.
	/// </summary>
	private ColumnSource outerKey;

	/// <summary>
	/// The remaining key expressions of the outer side.
	/// </summary>
	private ExpressionList<ColumnSource> outerKeyTerms;

	/// <summary>
	/// The number of join conditions on the left side.
	/// </summary>
	private int leftConditionCount;

	/// <summary>
	/// The number of retrieved columns.
	/// </summary>
	private int retrievedColumnCount;

	/// <summary>
	/// The index of the first column of this node in a joined row.
	/// </summary>
	private int columnOffset;

	/// <summary>
	/// The joined rows of this node.
	/// </summary>
	private ExpressionList<DataRow2> results;

	/// <summary>
	/// The next join node.
	/// </summary>
	private QueryNode2 childQuery;

	/// <summary>
	/// Rows grouped by the key of the join conditions.
	/// </summary>
	private ExpressionMap keyedRows;

	/// <summary>
	/// Rows grouped by the key of the outer side.
	/// </summary>
	private ExpressionMap outerKeyedRows;

	/// <summary>
	/// The cached column infos of the left side conditions.
	/// </summary>
	private EvdeFen.Sql.ColumnInfo[] columnInfos;

	/// <summary>
	/// The buffer of rows fetched in advance.
	/// </summary>
	private RowBuffer rowBuffer;

	/// <summary>
	/// Flag of whether the next join node can fetch more rows.
	/// </summary>
	private bool childCanFetchMore;

	/// <summary>
	/// Flag of whether the conditions must be applied once on an empty outer row.
	/// </summary>
	private bool needsEmptyOuterPass;

	/// <summary>
	/// Remaining number of rows that may be produced.
	/// </summary>
	private int remainingRows;

	/// <summary>
	/// Maximum number of rows to produce, negative if unlimited.
	/// </summary>
	private int rowLimit;

	/// <summary>
	/// Number of leading rows to skip, negative if none.
	/// </summary>
	private int rowOffset;

	/// <summary>
	/// Tracks the fetching cost in order to tune the number of pages per block.
	/// </summary>
	private PagedJoinQuery<TResult>.RowCostTracker costTracker;

	/// <summary>
	/// The binding source of this node.
	/// </summary>
	private IBindingSource bindingSource;

	private static object matchMarker = new object();

	private static int trackerCount = 0;

	#endregion

	#region Common methods

	/// <summary>
	/// Get the columns projected by the given result.
	/// </summary>
	/// <param name="p0">Query result over an instance of <code>SqlTable</code>.</param>
	/// <param name="p1">The boundary of columns that need to be retrieved.</param>
	/// <returns>The projected column set.</returns>
	protected abstract EvdeFen.Sql.ColumnInfo[] SelectColumns(TResult p0, ParameterSource p1);

	/// <summary>
	/// Release the given result.
	/// </summary>
	/// <param name="p0">Query result over an instance of <code>SqlTable</code>.</param>
	protected abstract void ReleaseResult(TResult p0);

	/// <summary>
	/// Open a query result over the table.
	/// </summary>
	/// <param name="p0">Binding source of the join node.</param>
	/// <param name="p1">Table the result is opened over.</param>
	/// <param name="p2">Columns that will be projected.</param>
	/// <param name="p3">Flag of whether the join keys are reserved.</param>
	/// <returns>The query result over the table.</returns>
	protected abstract TResult OpenResult(IBindingSource p0, EvdeFen.Sql.SqlTable p1, EvdeFen.Sql.ColumnInfo[] p2, bool p3);

	/// <summary>
	/// Restart the given result.
	/// </summary>
	/// <param name="p0">Query result over an instance of <code>SqlTable</code>.</param>
	protected abstract void DisposeResult(TResult p0);

	/// <summary>
	/// Fetch a data row from the given result.
	/// </summary>
	/// <param name="p0">Query result over an instance of <code>SqlTable</code>.</param>
	/// <param name="p1">Candidate row to be completed and returned.</param>
	/// <returns>Data row fetched from the result, null at the end.</returns>
	protected abstract DataRow2 FetchPageRow(TResult p0, DataRow2 p1);

	/// <summary>
	/// Get the total number of rows of the given paged result.
	/// </summary>
	/// <param name="p0">Query result over an instance of <code>SqlTable</code>.</param>
	/// <returns>Number of rows.</returns>
	protected abstract int GetTotalRows(TResult p0);

	/// <summary>
	/// Get the number of rows of the current page of the given paged result.
	/// </summary>
	/// <param name="p0">Query result over an instance of <code>SqlTable</code>.</param>
	/// <returns>Number of rows.</returns>
	protected abstract int GetCurrentPageRows(TResult p0);

	/// <summary>
	/// Set watcher to identify whether a row is reached.
	/// </summary>
	/// <param name="p0">Query result over an instance of <code>SqlTable</code>.</param>
	/// <param name="p1">A watcher to identify whether a row is reached.</param>
	protected abstract void AttachPageWatcher(TResult p0, EvdeFen.Sql.INextPageWatcher p1);

	/// <summary>
	/// Create a join node over the given table.
	/// </summary>
	/// <param name="c">The table owns the join node.</param>
	/// <param name="e">The join type.</param>
	protected PagedJoinQuery(EvdeFen.Sql.SqlTable c, EvdeFen.Sql.JoinType e) {
	    fetchedRowCount = 0;
	    result = default(TResult);
	    table = null;
	    // The page size of 100 applies only until ConfigurePaging sets it. That method also
	    // requires maxRows of at least 10.
	    pageSize = 100;
	    hasReferencedKeys = false;
	    stoppedEarly = false;
	    innerKeyTerms = new ExpressionList<ColumnSource>();
	    outerKeyTerms = new ExpressionList<ColumnSource>();
	    leftConditionCount = -1;
	    results = new ExpressionList<DataRow2>();
	    childCanFetchMore = false;
	    this.needsEmptyOuterPass = false;
	    remainingRows = int.MaxValue;
	    rowLimit = -1;
	    rowOffset = -1;
	    isKeyedJoin = false;
	    table = c;
	    joinType = e;
	    bool bl = !HasJoinType();
	    if (!bl) {
		// Only nodes with a join type fill a row buffer, so only they need a cost tracker.
		costTracker = new RowCostTracker();
	    }
	}

	#endregion

	#region Island joining implementation methods

	/// <summary>
	/// Get value of the flag of whether the join node has reached its limit.
	/// </summary>
	/// <returns>True if node has reached its limit</returns>
	private bool IsLimitReached() {
	    bool bl = remainingRows == 0;
	    return bl;
	}

	/// <summary>
	/// Consume known limit of maximum number of rows contained in result.
	/// </summary>
	/// <param name="hit">True if the row was produced by the keyed join.</param>
	/// <param name="isInner">True if the row was produced before grouping by outer keys.</param>
	private void ConsumeRow(bool hit, bool isInner) {
	    // A row is counted only once: never at grouping time when a map is collecting it. The
	    // limit is never driven below zero.
	    bool test = keyedRows == null || !hit;
	    if (test) {
		test = outerKeyedRows == null || !isInner;
		if (test) {
		    if (remainingRows > 0) {
			remainingRows--;
		    }
		}
	    }
	}

	/// <summary>
	/// Gives whether the result holds as many rows as allowed.
	/// </summary>
	/// <returns>True if full.</returns>
	private bool IsResultFull() {
	    // Keyed joins must see all rows before grouping, so for them the row cap is effectively
	    // disabled.
	    bool bl = this.GetResults().GetCount() >= (isKeyedJoin ? int.MaxValue : maxResultRows);
	    return bl;
	}

	/// <summary>
	/// Compose the joined rows of the current row of the outer join node with
	/// all rows of this join node that match.
	/// </summary>
	/// <param name="adHocJoinRow">Current row of outer join node</param>
	/// <param name="joinRow">First fetched row of this node</param>
	/// <returns>The joined rows</returns>
	private ExpressionList<DataRow2> JoinRows(DataRow2 adHocJoinRow, DataRow2 joinRow) {
	    Assertions.Assert(joinType.Equals(EvdeFen.Sql.JoinType.NONE) || adHocJoinRow != null);

	    ExpressionList<DataRow2> joinedRows;
	    bool test = joinType.Equals(EvdeFen.Sql.JoinType.NONE);
	    if (test) {
		test = joinRow == null;
		if (test) {
		    joinedRows = null;
		}
		else {
		    joinedRows = new ExpressionList<DataRow2>();
		    joinedRows.Add(joinRow);
		}

	    }
	    else {
		joinedRows = new ExpressionList<DataRow2>();
		while (joinRow != null) {
		    DataRow2 outputRow = CombineRows(adHocJoinRow, joinRow);
		    // A missing join condition, as in a cross join, matches every row.
		    bool matched = joinCondition == null || joinCondition.GetResult(outputRow).Equals(TruthValue.True);
		    if (matched) {
			joinedRows.Add(outputRow);
			MarkMatched(adHocJoinRow, joinRow);
		    }
		    // JoinRows consumes this node's entire remaining stream for each outer row. That is
		    // why ProcessRows resets the cursor for every outer row.
		    joinRow = FetchRow();
		}

		// An outer row is buffered as unmatched only when no inner row matched it during this
		// scan. A later match removes it again through MarkMatched.
		if (joinedRows.GetCount() == 0) {
		    MarkUnmatched(adHocJoinRow);
		}
	    }

	    return joinedRows;
	}

	/// <summary>
	/// Compose a row by concatenating the adHocJoinRow and joinRow,
	/// a missing side is filled with nulls.
	/// </summary>
	/// <param name="adHocJoinRow">Fetched row of the outer node</param>
	/// <param name="joinRow">Fetched row of this node</param>
	/// <returns>Joined row</returns>
	private DataRow2 CombineRows(DataRow2 adHocJoinRow, DataRow2 joinRow) {
	    int i;
	    DataRow2 outputRow;
	    if (joinRow == null) {
		// A null joinRow pads this side with null values to keep the column count. A null outer
		// row pads columnOffset columns in front instead.
		adHocJoinRow = adHocJoinRow.GetNested();
		for (i = 0; i < retrievedColumnCount; i++) {
		    adHocJoinRow.AddFlattened(ConstantValue.Null);
		}

	    }
	    else {
		if (adHocJoinRow == null) {
		    adHocJoinRow = joinRow.GetNested();
		    for (i = 0; i < columnOffset; i++) {
			adHocJoinRow.PushFront(ConstantValue.Null);
		    }

		}
		else {
		    adHocJoinRow = adHocJoinRow.GetNested();
		    adHocJoinRow.AppendAll(joinRow);
		}
	    }

	    outputRow = adHocJoinRow;
	    return outputRow;
	}

	/// <summary>
	/// Move the fetching back to the first row for the given outer row.
	/// </summary>
	/// <param name="joinRow">Current row of the outer node</param>
	private void ResetCursor(DataRow2 joinRow) {
	    try {
		// When a row buffer exists, it is rewound for the given outer row, and the result is not
		// touched.
		if (rowBuffer != null) {
		    rowBuffer.Reset(joinRow);
		    return;
		}

		bool ff = NeedsReopen();
		if (ff) {
		    OpenCursor();
		}

		// DisposeResult restarts the result, and the sequence counter starts at zero again, so the
		// next fetch is numbered 1.
		DisposeResult(result);
		fetchedRowCount = 0;
	    }
	    catch (System.Exception e) {
		throw e;
	    }

	}

	/// <summary>
	/// Fetch a new data row from the row buffer or the query result.
	/// </summary>
	/// <returns>Fetched row</returns>
	private DataRow2 FetchRow() {
	    DataRow2 joinRow;
	    try {
		if (rowBuffer != null) {
		    joinRow = rowBuffer.NextRow();
		}
		else {
		    // Any fetch clears freshlyOpened, so a later reset will actually rewind.
		    freshlyOpened = false;
		    joinRow = FetchPageRow(result, new ValueList(++fetchedRowCount));
		}
	    }
	    catch (System.Exception e) {
		throw e;
	    }

	    return joinRow;
	}

	/// <summary>
	/// Check whether the query result supports paging or not.
	/// </summary>
	/// <returns>true if paged</returns>
	private bool IsPaged() {
	    bool bl = result is EvdeFen.Sql.IPageResult && ((EvdeFen.Sql.IPageResult)result).IsPagingSupport();
	    return bl;
	}

	/// <summary>
	/// Check whether the result must be opened again to start from its first row.
	/// </summary>
	/// <returns>True if it must be opened again</returns>
	private bool NeedsReopen() {
	    bool r;
	    bool test = freshlyOpened;
	    if (test) {
		r = false;
	    }
	    else {
		test = IsPaged();
		if (!test) {
		    r = true;
		}
		else {
		    // A paged result is reopened only when it cannot move back to its first page. An
		    // unpaged result must always be reopened, unless nothing has been fetched since it was
		    // opened.
		    r = !((EvdeFen.Sql.IPageResult)result).MoveToFirstPage();
		}
	    }

	    return r;
	}

	/// <summary>
	/// Get cache size of pages.
	/// </summary>
	/// <returns>Current cache size</returns>
	private int GetCacheSize() {
	    int p;
	    bool bl = IsPaged();
	    if (bl) {
		p = ((EvdeFen.Sql.IPageResult)result).GetCacheSize();
		if (p > 0) {
		    return p;
		}
	    }

	    return 1;
	}

	/// <summary>
	/// Specify cache size of pages.
	/// </summary>
	/// <param name="p">Number of pages to cache</param>
	private void SetCacheSize(int p) {
	    bool bl = !IsPaged();
	    if (!bl) {
		((EvdeFen.Sql.IPageResult)result).SetCacheSize(p);
	    }
	}

	/// <summary>
	/// Get the total number of rows of a paged result.
	/// </summary>
	/// <returns>The number of rows, -1 if not paged</returns>
	private int GetTotalRowCount() {
	    int r;
	    try {
		bool bl = IsPaged();
		if (!bl) {
		    r = -1;
		}
		else {
		    r = this.GetTotalRows(result);
		}
	    }
	    catch (System.Exception p) {
		throw p;
	    }

	    return r;
	}

	/// <summary>
	/// Get the number of rows of the current page.
	/// </summary>
	/// <returns>The number of rows, -1 if not paged</returns>
	private int GetPageRowCount() {
	    int r;
	    try {
		bool bl = IsPaged();
		if (!bl) {
		    r = -1;
		}
		else {
		    r = GetCurrentPageRows(result);
		}
	    }
	    catch (System.Exception p) {
		throw p;
	    }

	    return r;
	}

	/// <summary>
	/// Fetch the rows of this node matching the current row of the outer node and pass them to the next join node.
	/// </summary>
	/// <param name="cur">Current row of outer join node</param>
	/// <param name="restart">True if the fetching must start from the first row</param>
	/// <returns>Joined rows</returns>
	private ExpressionList<DataRow2> FetchJoinedRows(DataRow2 cur, bool restart) {
	    DataRow2 joinRow;
	    ExpressionList<DataRow2> r, t, equalsx;
	    bool bl = restart;
	    if (bl) {
		ResetCursor(cur);
	    }

	    joinRow = FetchRow();

	    r = JoinRows(cur, joinRow);

	    bl = r != null && r.GetCount() != 0;
	    if (!bl) {
		equalsx = r;
	    }
	    else {
		t = new ExpressionList<DataRow2>();
		t.AddRange(childQuery == null ? r : childQuery.ProcessRows(r));
		equalsx = t;
	    }

	    return equalsx;
	}

	/// <summary>
	/// Apply the join conditions to the given rows and group the matching rows by their key.
	/// </summary>
	/// <param name="curRowSet">Current rows</param>
	/// <param name="applyAsItFirstRow">True if the conditions count as met</param>
	/// <returns>The rows with their key values</returns>
	private ExpressionList<DataRow2> ApplyConditions(ExpressionList<DataRow2> curRowSet, bool applyAsItFirstRow) {
	    ExpressionList<DataRow2> equalsx;
	    DataRow2 cur;
	    ExpressionGroup blockIdx;
	    bool foundLeft;
	    int i;
	    ColumnSource lhs;
	    DynamicValue c;
	    ValueList outerRowX;

	    bool bl = !(conditions.Count == 0);
	    if (!bl) {
		equalsx = curRowSet;
	    }
	    else {
		equalsx = new ExpressionList<DataRow2>();
		var Py = curRowSet.GetCursor();
		try {
		    while (Py.MoveNext()) {
			cur = Py.Current;
			bl = !IsLimitReached();
			if (!bl) {
			    break;
			}

			blockIdx = null;
			foundLeft = true;
			// Conditions are scanned from the end down to leftConditionCount. A false condition
			// stops the scan. Grouping conditions supply the key group, and all other conditions
			// must evaluate to a truth value.
			for (i = conditions.Count - 1; i >= leftConditionCount && foundLeft; i--) {
			    lhs = conditions[i];
			    bl = !lhs.IsSorted();
			    if (bl) {
				c = lhs.GetResult(cur);
				bl = !lhs.IsComputed() && !lhs.IsSimple();
				if (!bl) {
				    blockIdx = (ExpressionGroup)c;
				}
				else {
				    Assertions.Assert(c is TruthValue);
				    foundLeft = applyAsItFirstRow || c.Equals(TruthValue.True);
				}

			    }
			}

			bl = foundLeft;
			if (bl) {
			    // A new row is built from the base hash of the current row. It holds the left
			    // condition values, then the outer key terms, then the inner key terms. The flush
			    // methods trim these trailing columns off again.
			    outerRowX = new ValueList(cur.GetBaseHash());
			    bl = keyedRows != null;
			    if (bl) {
				// Only the first row for each key group is kept, so duplicate keys collapse into
				// one row.
				keyedRows.AddIfMissing(blockIdx, outerRowX);
			    }

			    AppendKeyValues(cur, outerRowX, conditions, leftConditionCount, 0, keyedRows, blockIdx, applyAsItFirstRow);
			    AppendKeyValues(cur, outerRowX, outerKeyTerms, outerKeyTerms.GetCount(), leftConditionCount, keyedRows, blockIdx, applyAsItFirstRow);
			    AppendKeyValues(cur, outerRowX, innerKeyTerms, innerKeyTerms.GetCount(), leftConditionCount + outerKeyTerms.GetCount(), keyedRows, blockIdx, applyAsItFirstRow);

			    equalsx.Add(outerRowX);
			    // Passing true and true consumes nothing when keyed or outer-key grouping is
			    // active. The limit is charged later, at flush time, so that rows merged together
			    // are not counted twice.
			    ConsumeRow(true, true);
			}
		    }

		} finally {
		    bl = Py == null;
		    if (!bl) {
			((System.IDisposable)Py).Dispose();
		    }
		}
	    }

	    return equalsx;
	}

	private void AppendKeyValues(DataRow2 cur, ValueList outerRowX, ExpressionList<ColumnSource> colv, int num, int idxStart, ExpressionMap valMap,
					    ExpressionGroup blockIdx, bool applyAsItFirstRow) {
	    for (int i = 0; i < num; i++) {
		ColumnSource rhs = colv[i];
		bool bl = !rhs.IsAggregateColumn();
		if (!bl) {
		    ((IAggregate)rhs).SetRow(valMap.LookupValue(blockIdx), i + idxStart, applyAsItFirstRow);
		}

		DynamicValue childKey = rhs.GetResult(cur);
		outerRowX.AddFlattened(childKey);
	    }
	}

	/// <summary>
	/// Set the limits of rows to be produced.
	/// </summary>
	/// <param name="limit">Maximum number of rows, negative if unlimited</param>
	/// <param name="offset">Number of leading rows to skip, negative if none</param>
	/// <param name="maxRows">Maximum number of rows in each retrieving</param>
	/// <param name="pageSize">Size of a page</param>
	public void ConfigurePaging(int limit, int offset, int maxRows, int pageSize) {
	    rowLimit = limit;
	    rowOffset = offset;
	    maxResultRows = maxRows;
	    this.pageSize = pageSize;
	    Assertions.Assert(maxResultRows >= 10);
	    bool foust = childQuery != null;
	    if (foust) {
		childQuery.ConfigurePaging(-1, -1, maxRows, pageSize);
	    }

	}

	/// <summary>
	/// Join the given rows with the rows of this node and of the next join nodes.
	/// </summary>
	/// <param name="curRowSet">Current rows of outer join node</param>
	/// <returns>Joined rows</returns>
	public ExpressionList<DataRow2> ProcessRows(ExpressionList<DataRow2> curRowSet) {
	    results.Clear();
	    bool test;
	    ExpressionList<DataRow2> currentRows;
	    DataRow2 outerX;
	    ExpressionList<DataRow2> equals;

	    bool bl = !IsLimitReached();
	    if (!bl) {
		equals = this.GetResults();
	    }
	    else {
		bl = !joinType.Equals(EvdeFen.Sql.JoinType.NONE);
		if (!bl) {
		    test = resetRequested;
		    // The driving node restarts or advances the child buffers only when the child can
		    // fetch more and the last pass was not cut short. After an early stop, fetching
		    // resumes from the current position.
		    bl = !childCanFetchMore || stoppedEarly;
		    if (!bl) {
			test = HasPendingRows(resetRequested);
		    }

		    stoppedEarly = false;
		    do {
			currentRows = FetchJoinedRows(null, test);
			while (currentRows != null) {
			    this.GetResults().AddRange(ApplyConditions(currentRows, false));

			    // The loop ends when the limit is reached, or, for a node without a join type,
			    // when maxResultRows have been collected. It then records that it stopped early,
			    // so the next call continues instead of refilling.
			    bl = !IsLimitReached() && (HasJoinType() || !IsResultFull());
			    if (!bl) {
				stoppedEarly = true;
				break;
			    }

			    currentRows = FetchJoinedRows(null, false);
			}

			test = true;
			// Further blocks are pulled only while the child buffers still hold pending rows, and
			// only while neither the row cap nor the limit has been reached.
			bl = childCanFetchMore && !IsResultFull() && !IsLimitReached() && HasPendingRows(false);
		    } while (bl);

		    // Unmatched outer-join rows are appended only when this pass produced nothing, or when
		    // the join is keyed, so that they join the later key grouping.
		    bl = this.GetResults().GetCount() != 0 && !isKeyedJoin;
		    if (!bl) {
			this.GetResults().AddRange(ApplyConditions(GetAllRows(), false));
		    }

		    // Key grouping runs first, then outer-key ordering. Each of these clears and refills
		    // the results.
		    FlushKeyedRows();
		    FlushOuterKeyedRows();
		}
		else {
		    var Py = curRowSet.GetCursor();
		    try {
			while (Py.MoveNext()) {
			    outerX = Py.Current;
			    this.GetResults().AddRange(FetchJoinedRows(outerX, true));
			}
		    } finally {
			bl = Py == null;
			if (!bl) {
			    ((System.IDisposable)Py).Dispose();
			}
		    }

		}

		equals = this.GetResults();
	    }

	    return equals;
	}

	/// <summary>
	/// Get the rows left unmatched by outer joins of this node, joined through the next join nodes.
	/// </summary>
	/// <returns>Unmatched rows</returns>
	public ExpressionList<DataRow2> GetAllRows() {
	    ExpressionList<DataRow2> pendingRows = new ExpressionList<DataRow2>();
	    pendingRows.AddRange(GetUnmatchedOuterRows());
	    pendingRows.AddRange(GetUnmatchedInnerRows());
	    bool bl = childQuery == null;
	    if (!bl) {
		ExpressionList<DataRow2> leftRowsX = new ExpressionList<DataRow2>();
		bool test = HasJoinType() && childQuery.HasPendingRows(true);
		do {
		    leftRowsX.AddRange(childQuery.ProcessRows(pendingRows));
		    bl = test && childQuery.HasPendingRows(false);
		} while (bl);

		leftRowsX.AddRange(childQuery.GetAllRows());
		pendingRows = leftRowsX;
	    }

	    ExpressionList<DataRow2> bj = pendingRows;
	    return bj;
	}

	/// <summary>
	/// Fill the columns of this node and of the next join nodes with null.
	/// </summary>
	/// <param name="cur">Row to be filled</param>
	/// <returns>Filled row</returns>
	public DataRow2 PadRow(DataRow2 cur) {
	    int i = 0;
	    while (i < retrievedColumnCount) {
		cur.AddFlattened(new ValueWrapper(null));
		i++;
	    }

	    DataRow2 equals = childQuery == null ? cur : childQuery.PadRow(cur);
	    return equals;
	}

	#endregion

	#region Node joining configuring methods

	/// <summary>
	/// Bind the join conditions and set the ordinals of the key terms.
	/// </summary>
	private void IndexConditions() {
	    int lazyCount = 0;
	    int foreignCount = 0;
	    int primaryCount = 0;
	    ColumnSource thiz;
	    int j;
	    bool test;
	    var Py = conditions.GetCursor();
	    try {
		while (Py.MoveNext()) {
		    thiz = Py.Current;
		    thiz.Prepare(bindingSource);
		    if (thiz.IsAggregateColumn()) {
			lazyCount++;
			hasReferencedKeys = hasReferencedKeys || ((IAggregate)thiz).UsesRunningAccumulator();
		    }

		    if (thiz.IsComputed()) {
			foreignCount++;
		    }

		    if (thiz.IsSimple()) {
			primaryCount++;
		    }
		}

	    } finally {
		test = Py == null;
		if (!test) {
		    ((System.IDisposable)Py).Dispose();
		}
	    }

	    test = lazyCount > 0 || foreignCount > 0 || primaryCount > 0;
	    if (test) {
		isKeyedJoin = true;
		keyedRows = new ExpressionMap();
	    }

	    j = leftConditionCount;
	    test = outerKey == null;
	    if (!test) {
		outerKeyedRows = new ExpressionMap();
		Py = outerKeyTerms.GetCursor();
		try {
		    while (Py.MoveNext()) {
			thiz = Py.Current;
			thiz.SetWidth(j++);
		    }

		} finally {
		    test = Py == null;
		    if (!test) {
			((System.IDisposable)Py).Dispose();
		    }
		}

		outerKey.Prepare(bindingSource);
	    }

	    test = innerKey == null;
	    if (!test) {
		Py = innerKeyTerms.GetCursor();
		try {
		    while (Py.MoveNext()) {
			thiz = Py.Current;
			thiz.SetWidth(j++);
		    }

		} finally {
		    test = Py == null;
		    if (!test) {
			((System.IDisposable)Py).Dispose();
		    }
		}

		innerKey.Prepare(bindingSource);
	    }

	    this.needsEmptyOuterPass = lazyCount > 0 && foreignCount == 0;
	}

	/// <summary>
	/// Initialize the matching marks for outer joins.
	/// </summary>
	private void InitOuterJoinMarks() {
	    bool bl = joinType.Equals(EvdeFen.Sql.JoinType.RIGHT) || joinType.Equals(EvdeFen.Sql.JoinType.LEFT) || joinType.Equals(EvdeFen.Sql.JoinType.FULL);
	    if (bl) {
		bl = joinType.Equals(EvdeFen.Sql.JoinType.LEFT);
		if (!bl) {
		    matchedInnerRows = new System.Collections.Generic.Dictionary<int, object>();
		}

		bl = joinType.Equals(EvdeFen.Sql.JoinType.RIGHT);
		if (!bl) {
		    unmatchedOuterRows = new GroupedEntryIndex();
		    matchedOuterRows = new System.Collections.Generic.Dictionary<int, object>();
		}
	    }
	}

	/// <summary>
	/// Move the rows grouped by key into the result, checking the inner key if any.
	/// </summary>
	private void FlushKeyedRows() {
	    DataRow2 dummyRow;
	    ExpressionList<DataRow2> dummyRows;
	    DataRow2 e, cur;
	    int i;
	    ColumnSource lhs;
	    int test;
	    bool bl = keyedRows != null && keyedRows.Count != 0;
	    if (!bl) {
		bl = needsEmptyOuterPass;
		if (!bl) {
		    return;
		}

		// No data row can be fetched on outer, so initializes it empty
		dummyRow = this.PadRow(new ValueList(0));
		dummyRows = new ExpressionList<DataRow2>();
		dummyRows.Add(dummyRow);
		ApplyConditions(dummyRows, true);
	    }

	    needsEmptyOuterPass = false;
	    this.GetResults().Clear();
	    try {
		bl = hasReferencedKeys || innerKey != null || outerKey != null;
		System.Collections.Generic.SortedDictionary<ExpressionGroup, DataRow2>.ValueCollection.Enumerator em;
		if (!bl) {
		    em = keyedRows.Values.GetEnumerator();
		    try {
			while (em.MoveNext()) {
			    e = em.Current;
			    bl = !IsLimitReached();
			    if (!bl) {
				return;
			    }

			    this.GetResults().Add(e);
			    ConsumeRow(false, true);
			}

		    } finally {
			em.Dispose();
		    }

		    return;
		}

		em = keyedRows.Values.GetEnumerator();
		try {
		    while (em.MoveNext()) {
			cur = em.Current;

			bl = !IsLimitReached();
			if (!bl) {
			    break;
			}

			for (i = 0; i < leftConditionCount; i++) {
			    lhs = conditions[i];
			    bl = !lhs.IsAggregateColumn();
			    if (!bl) {
				((IAggregate)lhs).GetResult(cur);
			    }

			}

			bl = !(innerKey == null);
			if (!bl) {
			    this.GetResults().Add(cur);
			    ConsumeRow(false, true);
			}
			else {
			    // Rows whose inner key is not true are dropped. Rows that are kept lose the
			    // trailing inner key columns that ApplyConditions appended.
			    bl = !innerKey.Aggregate(cur).Equals(TruthValue.True);
			    if (!bl) {
				// Remove the trailing inner key columns
				test = innerKeyTerms.GetCount();
				i = cur.GetCount() - 1;
				while (i >= 0 && test > 0) {
				    cur.RemoveAt(i);
				    i--;
				    test--;
				}

				this.GetResults().Add(cur);
				ConsumeRow(false, true);
			    }

			}
		    }

		} finally {
		    em.Dispose();
		}

	    } finally {
		// The map is always cleared, even on an early return at the limit.
		keyedRows.Clear();
	    }
	}

	/// <summary>
	/// Group the result rows by the outer key and move them back into the result in key order.
	/// </summary>
	private void FlushOuterKeyedRows() {
	    DataRow2 cur;
	    ExpressionGroup blockIdx;
	    int test;
	    bool bl = !(outerKey == null);
	    if (bl) {
		try {
		    var Py = this.GetResults().GetCursor();
		    try {
			while (Py.MoveNext()) {
			    cur = Py.Current;
			    blockIdx = (ExpressionGroup)outerKey.Aggregate(cur);

			    // Remove the trailing outer key columns
			    test = outerKeyTerms.GetCount();
			    int l = cur.GetCount() - 1;
			    while (l >= 0 && test > 0) {
				cur.RemoveAt(l);
				--l;
				--test;
			    }

			    // Rows with equal outer keys overwrite each other in the sorted map, so one row
			    // per key survives, in key order.
			    outerKeyedRows.Replace(blockIdx, cur);
			}

		    } finally {
			bl = Py == null;
			if (!bl) {
			    ((System.IDisposable)Py).Dispose();
			}
		    }

		    this.GetResults().Clear();
		    using (System.Collections.Generic.SortedDictionary<ExpressionGroup, DataRow2>.ValueCollection.Enumerator Xr = outerKeyedRows.Values.GetEnumerator()) {
			while (Xr.MoveNext()) {
			    cur = Xr.Current;
			    bl = !IsLimitReached();
			    if (!bl) {
				break;
			    }

			    this.GetResults().Add(cur);
			    ConsumeRow(false, false);
			}
		    }

		} finally {
		    outerKeyedRows.Clear();
		}

	    }

	}

	/// <summary>
	/// Mark the given rows as matched for outer joins.
	/// </summary>
	/// <param name="constituted">Row of the outer side</param>
	/// <param name="dummies">Row of the inner side</param>
	private void MarkMatched(DataRow2 constituted, DataRow2 dummies) {
	    int inner, outer;
	    bool bl = matchedInnerRows == null;
	    if (!bl) {
		// Matches are tracked by row hash, so distinct rows with equal hashes share one mark.
		inner = dummies.ComputeHash();
		bl = matchedInnerRows.ContainsKey(inner);
		if (!bl) {
		    matchedInnerRows.Add(inner, matchMarker);
		}
	    }

	    bl = matchedOuterRows == null;
	    if (!bl) {
		outer = constituted.ComputeHash();
		bl = matchedOuterRows.ContainsKey(outer);
		if (!bl) {
		    matchedOuterRows.Add(outer, matchMarker);
		}

		bl = unmatchedOuterRows == null;
		if (!bl) {
		    unmatchedOuterRows.Remove(outer);
		}

	    }

	}

	/// <summary>
	/// Buffer a row of the outer side that found no match, unless it matched before.
	/// </summary>
	/// <param name="constituted">Row of the outer side</param>
	private void MarkUnmatched(DataRow2 constituted) {
	    int inner;
	    bool bl = unmatchedOuterRows == null;
	    if (!bl) {
		inner = constituted.ComputeHash();
		// A row already marked as matched by an earlier inner row is never buffered as unmatched.
		bl = !matchedOuterRows.ContainsKey(inner);
		if (bl) {
		    unmatchedOuterRows.Insert(inner, constituted);
		}
	    }
	}

	/// <summary>
	/// Fetch the rows of this node that matched no outer row, filled with null on the outer side.
	/// </summary>
	/// <returns>The unmatched rows</returns>
	private ExpressionList<DataRow2> GetUnmatchedInnerRows() {
	    ExpressionList<DataRow2> qRowSet = new ExpressionList<DataRow2>();
	    RowBuffer vQj;
	    DataRow2 qR;

	    bool bl = !(matchedInnerRows == null);
	    if (bl) {
		// The row buffer is detached so that the scan reads the whole result from its first row,
		// and it is restored in the finally block even if a fetch throws.
		vQj = rowBuffer;
		rowBuffer = null;
		try {
		    ResetCursor(null);
		    bl = vQj != null;
		    if (bl) {
			SetCacheSize(1);
			this.GetTotalRowCount();
		    }

		    do {
			while ((qR = FetchRow()) != null) {
			    bl = !matchedInnerRows.ContainsKey(qR.ComputeHash());
			    if (bl) {
				qRowSet.Add(CombineRows(null, qR));
			    }
			}

			// With a buffer present, the scan repeats while the paged result still reports rows on
			// its current page.
			bl = vQj != null && this.GetPageRowCount() > 0;
		    } while (bl);

		} finally {
		    rowBuffer = vQj;
		}

		// The marks are dropped, so unmatched inner rows are produced only once for each join.
		matchedInnerRows = null;
	    }

	    return qRowSet;
	}

	/// <summary>
	/// Get the buffered rows of the outer side that matched no row, filled with null on this side.
	/// </summary>
	/// <returns>The unmatched rows</returns>
	private ExpressionList<DataRow2> GetUnmatchedOuterRows() {
	    ExpressionList<DataRow2> pendingRows = new ExpressionList<DataRow2>();
	    DataRow2 constituted;
	    bool bl = !(unmatchedOuterRows == null);
	    if (bl) {
		var Py = unmatchedOuterRows.Flatten().GetCursor();
		try {
		    while (Py.MoveNext()) {
			constituted = Py.Current;
			pendingRows.Add(CombineRows(constituted, null));
		    }

		} finally {
		    bl = Py == null;
		    if (!bl) {
			((System.IDisposable)Py).Dispose();
		    }
		}

		// Dropping both maps ensures unmatched outer rows are emitted at most once.
		unmatchedOuterRows = null;
		matchedOuterRows = null;
	    }

	    ExpressionList<DataRow2> bj = pendingRows;
	    return bj;
	}

	#endregion

	#region Inner methods

	/// <summary>
	/// Get the joined rows of this node.
	/// </summary>
	/// <returns>Collection of joined rows in this node</returns>
	public ExpressionList<DataRow2> GetResults() {
	    ExpressionList<DataRow2> equals = results;
	    return equals;
	}

	/// <summary>
	/// Get this node as its base query.
	/// </summary>
	/// <returns>This instance</returns>
	public QueryBase AsBase() {
	    QueryBase locked = this;
	    return locked;
	}

	/// <summary>
	/// Get the number of joined rows.
	/// </summary>
	/// <returns>Number of joined rows</returns>
	public int GetResultCount() {
	    int bcf = results.GetCount();
	    return bcf;
	}

	/// <summary>
	/// Open the result of this node and initialize this and the next join nodes.
	/// </summary>
	/// <param name="parent">Binding source of the join</param>
	/// <param name="idx">Index of the first column of this node</param>
	/// <param name="aw">Columns projected by the preceding nodes</param>
	public void Initialize(IBindingSource parent, int idx, EvdeFen.Sql.ColumnInfo[] aw) {
	    Assertions.Assert(idx >= 0);
	    bindingSource = parent;
	    parentColumns = aw;
	    columnOffset = idx;
	    // A row range is passed down only when there is no positive offset. Otherwise the source
	    // would cut off rows that are still needed to satisfy the offset.
	    bindingSource.SetRowRange(rowOffset <= 0 ? rowLimit : -1, -1);
	    OpenCursor();

	    Assertions.Assert(result != null);
	    ParameterSource retrColIdxRange = bindingSource.GetColumnRange();
	    retrievedColumns = this.GetRetrievedColumns(retrColIdxRange);
	    retrievedColumnCount = retrievedColumns.Length;
	    RegisterRetrievedColumns();
	    EvdeFen.Sql.ColumnInfo[] algn;
	    int ai, n, i;
	    bool bl = childQuery != null;
	    if (bl) {
		ai = this.parentColumns == null ? 0 : this.parentColumns.Length;
		n = retrievedColumns.Length;
		algn = new EvdeFen.Sql.ColumnInfo[ai + n];
		for (i = 0; i < ai; i++) {
		    algn[i] = this.parentColumns[i];
		}

		for (i = 0; i < n; i++) {
		    algn[ai + i] = retrievedColumns[i];
		}

		// The child's first column comes right after this node's columns, and the child sees the
		// parent columns followed by this node's columns in that order.
		childQuery.Initialize(bindingSource, this.columnOffset + retrievedColumnCount, algn);
	    }

	    // Only the driving node, with join type NONE, evaluates conditions, keys and key grouping.
	    // Nodes with a join type keep only the outer-join match marks and the row cache.
	    bl = !joinType.Equals(EvdeFen.Sql.JoinType.NONE);
	    if (!bl) {
		conditions = bindingSource.GetConditions();
		ResolveCachedValues();
		leftConditionCount = bindingSource.GetLeftConditionCount();
		innerKey = SplitKeys(bindingSource.GetInnerKeys(), innerKeyTerms);
		outerKey = SplitKeys(bindingSource.GetOuterKeys(), outerKeyTerms);
		BindConditionTables(conditions);
		// SplitKeys must fill outerKeyTerms and innerKeyTerms before IndexConditions, because
		// IndexConditions numbers them consecutively after the left conditions.
		IndexConditions();

		childCanFetchMore = childQuery != null && childQuery.CanFetchMore();
	    }
	    else {
		InitOuterJoinMarks();
		rowCache = bindingSource.GetRowCache(table, this.columnOffset);
	    }
	    // This runs after the branch so that every node binds its own join condition, which is
	    // matched by table alias, ignoring case.
	    FindJoinCondition();
	}

	/// <summary>
	/// Open a new query result over the table.
	/// </summary>
	private void OpenCursor() {
	    TResult rbo;
	    bool test = result != null;
	    if (test) {
		CloseCurrent(false);
	    }

	    rbo = OpenResult(bindingSource, table, parentColumns, IsJoined());
	    freshlyOpened = rbo != null;

	    result = rbo;
	}

	/// <summary>
	/// Find the join condition that belongs to this table and bind it.
	/// </summary>
	private void FindJoinCondition() {
	    ColumnSource cur;
	    var Py = bindingSource.GetConditions().GetCursor();
	    bool test;
	    try {
		while (Py.MoveNext()) {
		    cur = Py.Current;
		    test = !cur.IsSorted() || StringHelpers.CompareIgnoreCase(cur.GetSourceName(), table.GetAlias()) != 0;
		    if (!test) {
			joinCondition = cur;
			cur.Prepare(bindingSource);
			return;
		    }
		}

	    } finally {
		test = Py == null;
		if (!test) {
		    ((System.IDisposable)Py).Dispose();
		}
	    }

	}

	/// <summary>
	/// Split the key expressions into the first one and the remaining ones.
	/// </summary>
	/// <param name="src">Source collection of key expressions</param>
	/// <param name="dest">Collection that receives the remaining key expressions</param>
	/// <returns>The first key expression, null if there is none</returns>
	private ColumnSource SplitKeys(ExpressionList<ColumnSource> src, ExpressionList<ColumnSource> dest) {
	    dest.Clear();

	    int i;
	    ColumnSource equals;
	    bool bl = src.GetCount() <= 0;
	    if (!bl) {
		// The first key goes into the return value and the rest go into dest, in their original
		// order.
		for (i = 1; i < src.GetCount(); i++) {
		    dest.Add(src.GetAt(i));
		}

		equals = src.GetAt(0);
	    }
	    else {
		equals = null;
	    }

	    return equals;
	}

	/// <summary>
	/// Whether this node is joined with a join type.
	/// </summary>
	/// <returns>True if the join type is not NONE</returns>
	private bool IsJoined() {
	    bool bl = !joinType.Equals(EvdeFen.Sql.JoinType.NONE);
	    return bl;
	}

	/// <summary>
	/// Get the columns projected by the query result.
	/// </summary>
	/// <param name="c">The boundary of columns that need to be retrieved.</param>
	/// <returns>The projected column set.</returns>
	private EvdeFen.Sql.ColumnInfo[] GetRetrievedColumns(ParameterSource c) {
	    var e = SelectColumns(result, c);
	    return e;
	}

	/// <summary>
	/// Register the retrieved columns at the binding source.
	/// </summary>
	private void RegisterRetrievedColumns() {
	    this.RegisterColumns(table, bindingSource, retrievedColumns);
	}

	/// <summary>
	/// Replace the conditions' columns by the cached values of the binding source, if any.
	/// </summary>
	private void ResolveCachedValues() {
	    var adHocLazor = bindingSource.GetValueCache();
	    bool test = adHocLazor != null && adHocLazor.HasEntries();
	    if (!test) {
		return;
	    }

	    ApplyResolvers(adHocLazor, conditions);
	}

	/// <summary>
	/// Set this table on the constant nodes at the root of the given conditions.
	/// </summary>
	/// <param name="bz">The conditions</param>
	private void BindConditionTables(ExpressionList<ColumnSource> bz) {
	    ColumnSource lhs, rhs, agt;
	    bool test;
	    var Py = bz.GetCursor();
	    try {
		while (Py.MoveNext()) {
		    lhs = Py.Current;
		    rhs = lhs;
		    agt = lhs.GetSource();
		    while (agt != null) {
			rhs = agt;
			agt = rhs.GetSource();
		    }

		    test = rhs is ConstantNode;
		    if (test) {
			((ConstantNode)rhs).SetTable(table);
		    }

		}

	    } finally {
		test = Py == null;
		if (!test) {
		    ((System.IDisposable)Py).Dispose();
		}
	    }

	}

	#endregion

	#region Query property methods

	/// <summary>
	/// Set the next join node.
	/// </summary>
	/// <param name="c">The next join node.</param>
	public void SetChildQuery(QueryNode2 c) {
	    childQuery = c;
	}

	/// <summary>
	/// Retrieve the joined rows, skipping the leading rows of the offset.
	/// </summary>
	/// <param name="c">True if the retrieving starts from the first row</param>
	/// <returns>Whether any row was retrieved</returns>
	public bool FetchAllRows(bool c) {
	    resetRequested = c;

	    int dep = 0;
	    ExpressionList<DataRow2> rowSet;
	    bool bl = !c;
	    if (!bl) {
		// RemainingRows is reset only when starting from the first row. With an offset the budget
		// is limit plus offset, because the skipped rows are also counted against it. Example:
		// limit 10 and offset 5 give 15, and the first 5 rows are dropped.
		remainingRows = int.MaxValue;

		bl = rowLimit < 0;
		if (!bl) {
		    remainingRows = rowLimit;

		    bl = rowOffset < 0;
		    if (!bl) {
			remainingRows += rowOffset;
		    }
		}
		if (rowOffset >= 0) {
		    dep = rowOffset;
		}
	    }

	    rowSet = this.ProcessRows(null);
	    while (dep > 0 && rowSet != null && rowSet.GetCount() > 0) {
		// Skip the leading rows of the offset
		while (dep > 0 && rowSet.GetCount() > 0) {
		    rowSet.RemoveAt(0);
		    --dep;
		}

		bl = rowSet.GetCount() <= 0;
		if (!bl) {
		    return true;
		}

		// When the whole batch was used up by the offset, the next batch is fetched recursively.
		// Dep and rowSet in this frame are unchanged, so this loop repeats until the batch that
		// was passed in is empty.
		this.FetchAllRows(false);
	    }

	    bl = rowSet != null && rowSet.GetCount() > 0;
	    return bl;
	}

	/// <summary>
	/// Whether this and the next join nodes can fetch more rows.
	/// </summary>
	/// <returns>True if more rows can be fetched</returns>
	public bool CanFetchMore() {
	    bool bl = HasJoinType() && (childQuery == null || childQuery.CanFetchMore());
	    return bl;
	}

	/// <summary>
	/// Fill the row buffers of this and the next join nodes with the next rows.
	/// </summary>
	/// <param name="c">True if the fetching starts from the first row</param>
	/// <returns>True if rows are pending</returns>
	public bool HasPendingRows(bool c) {
	    bool movedX = false;
	    bool found;
	    bool test = childQuery == null;
	    if (!test) {
		// Nested nodes advance from the innermost outward. While the child still has rows, this
		// node keeps its current buffer. When the child is exhausted and this is not a restart,
		// this node refills its own buffer and restarts the child against it.
		movedX = childQuery.HasPendingRows(c);
		test = movedX;
		if (!test) {
		    test = !c;
		    if (!test) {
			return false;
		    }

		    found = HasJoinType() && FillRowBuffer(false) && childQuery.HasPendingRows(true);
		    return found;
		}

		test = c;
		if (!test) {
		    return true;
		}
	    }

	    test = HasJoinType();
	    if (!test) {
		found = movedX;
	    }
	    else {
		// On a restart this reports true even if the buffer came back empty, so the first pass
		// always runs.
		found = FillRowBuffer(c) ? true : c;
	    }

	    return found;
	}

	/// <summary>
	/// Whether this node has one of the join types.
	/// </summary>
	/// <returns>True if the join type is INNER, RIGHT, LEFT, FULL or CROSS</returns>
	private bool HasJoinType() {
	    bool bl = joinType.Equals(EvdeFen.Sql.JoinType.INNER) || joinType.Equals(EvdeFen.Sql.JoinType.RIGHT) || joinType.Equals(EvdeFen.Sql.JoinType.LEFT) || joinType.Equals(EvdeFen.Sql.JoinType.FULL) || joinType.Equals(EvdeFen.Sql.JoinType.CROSS);
	    return bl;
	}

	/// <summary>
	/// Fetch blocks of rows from the query result into the row buffer.
	/// </summary>
	/// <param name="c">True if the fetching starts from the first row</param>
	/// <returns>True if any row was fetched</returns>
	private bool FillRowBuffer(bool c) {
	    RowBuffer query = rowBuffer;
	    int currSize, fetchSize;
	    bool ehu;
	    int delta, rdp, rdx, gc, delv;
	    bool bl, test;
	    bl = query != null;
	    if (bl) {
		query.Clear();
	    }
	    else {
		query = new RowBuffer(rowCache, retrievedColumns, parentColumns);
	    }

	    // RowBuffer is cleared to null while filling, so FetchRow reads from the result and not
	    // from the buffer that is being filled.
	    rowBuffer = null;

	    currSize = -1;
	    gc = GetCacheSize();
	    ehu = IsPaged();
	    bl = !c;
	    if (!bl) {
		ResetCursor(null);
		currSize = this.GetTotalRowCount();
	    }
	    else {
		// Sample and ComputeBatchSize use the timings of the previous block. This branch is taken
		// only when continuing, so the first fill after a restart keeps the current cache size.
		costTracker.Sample();
		gc = costTracker.ComputeBatchSize();
		SetCacheSize(gc);
		currSize = this.GetPageRowCount();
	    }

	    delta = gc;
	    // A costTracker exists only for nodes where HasJoinType holds. HasPendingRows reaches this
	    // method only under that same condition.
	    costTracker.MarkCycle(delta);
	    delv = gc;
	    // For a paged result, the loop stops once the page reports no rows. For an unpaged result,
	    // each round asks for pageSize rows. Delv counts the pages left in this block.
	    while (delv > 0 && (!ehu || currSize > 0)) {
		fetchSize = ehu ? currSize : pageSize;
		// The buffer capacity is raised by exactly one fetch size, so TryAddRow returns false when
		// the block is full or the result is exhausted.
		query.SetBatchSize(query.GetCount2() + fetchSize);

		rdx = query.GetCount2();
		do {
		    test = query.TryAddRow(FetchRow());
		} while (test);

		// Stop when the block was not filled
		test = query.GetCount2() - rdx >= fetchSize;
		if (!test) {
		    break;
		}

		delv--;
		bl = delv <= 0;
		if (!bl) {
		    currSize = this.GetPageRowCount();
		}
		else {
		    // On a restart, if the buffer still holds fewer than pageSize rows, another block of
		    // gc pages is granted and delta grows to match. Example: with gc 2 and two short
		    // pages, delta becomes 4 and the tracker records 4 pages.
		    bl = !c;
		    if (!bl) {
			bl = query.GetCount2() >= pageSize;
			if (!bl) {
			    delv = gc;
			    delta += gc;
			    currSize = this.GetPageRowCount();
			}
		    }
		}

	    }

	    costTracker.SetRowsCount(delta);
	    // The page cache is set back to one page once filling is done, so the plain fetches that
	    // follow do not keep a large cache.
	    SetCacheSize(1);

	    rdp = query.GetCount2();
	    rowBuffer = query;

	    costTracker.SetTreatedRows(rdp);
	    bl = rdp > 0;
	    return bl;
	}

	/// <summary>
	/// Release the current query result.
	/// </summary>
	/// <param name="c">True if the next join nodes are released too</param>
	public void CloseCurrent(bool c) {
	    this.ReleaseResult(result);
	    result = default(TResult);
	    bool bl = !c || childQuery == null;
	    if (!bl) {
		childQuery.CloseCurrent(c);
	    }
	}

	#endregion

	#region Columns retrieving methods

	/// <summary>
	/// Get size of projected column elements.
	/// </summary>
	/// <returns>Number of column element</returns>
	public int GetColumnCount2() {
	    int bcf = BuildColumnInfos().Length;
	    return bcf;
	}

	/// <summary>
	/// Report all column elements of the left side conditions.
	/// </summary>
	/// <returns>Column element collection</returns>
	public EvdeFen.Sql.ColumnInfo[] BuildColumnInfos() {
	    ExpressionList<EvdeFen.Sql.ColumnInfo> kW;
	    int p, i;
	    ColumnSource colv, galOX;
	    EvdeFen.Sql.ColumnInfo xgb;
	    EvdeFen.Sql.ColumnInfo[] equals;
	    bool bl = columnInfos == null;
	    if (!bl) {
		equals = columnInfos;
	    }
	    else {
		kW = new ExpressionList<EvdeFen.Sql.ColumnInfo>();
		p = 0;
		for (i = 0; i < leftConditionCount; i++) {
		    colv = conditions.GetAt(i);
		    ColumnSource[] BrFP = colv.GetSourceColumns();
		    int k = 0;
		    while (k < BrFP.Length) {
			galOX = BrFP[k];
			xgb = galOX.GetColumnInfo(p);
			Assertions.Assert(!(xgb == null));
			kW.Add(xgb);
			p++;
			k++;
		    }

		}
		columnInfos = kW.ToTypedArray(typeof(EvdeFen.Sql.ColumnInfo));
		equals = columnInfos;
	    }

	    return equals;
	}

	/// <summary>
	/// Set the page watcher on this and the next join nodes.
	/// </summary>
	/// <param name="w">A watcher to identify whether a row is reached.</param>
	public void SetPageWatcher(EvdeFen.Sql.INextPageWatcher w) {
	    AttachPageWatcher(result, w);
	    bool bl = childQuery == null;
	    if (!bl) {
		childQuery.SetPageWatcher(w);
	    }
	}

	#endregion

	#region Internal method

	/// <summary>
	/// Register the retrieved columns of the table at the binding source, keyed by their lower-case names.
	/// </summary>
	/// <param name="ct">The table</param>
	/// <param name="cdg">The binding source</param>
	/// <param name="rCv">Columns projected by the query result</param>
	protected virtual void RegisterColumns(EvdeFen.Sql.SqlTable ct, IBindingSource cdg, EvdeFen.Sql.ColumnInfo[] rCv) {
	    bool qre = ct.GetQuery() != null;
	    bool cnd = ct.GetNestedJoin() != null;
	    TypedHashtable<string, EvdeFen.Sql.ColumnInfo> k = new TypedHashtable<string, EvdeFen.Sql.ColumnInfo>();
	    EvdeFen.Sql.ColumnInfo td;
	    string sdx;
	    ExpressionList<EvdeFen.Sql.SqlTable> vd;

	    EvdeFen.Sql.ColumnInfo[] fvc = rCv;
	    int i = 0;
	    while(i < fvc.Length) {
		td = fvc[i];
		sdx = qre ? td.GetColumnAlias() : cnd ? td.GetColumnName() + "::" + td.GetTableAlias() : td.GetColumnName();
		k.Replace(sdx.ToLower(), td);
		i++;
	    }

	    vd = SelectResolver.GetJoinedTables(ct);
	    // Columns are keyed in lower case, by alias for a query table and by name plus table alias
	    // for a nested join, so later lookups ignore case.
	    cdg.BindColumns(qre, cnd, vd, k, rCv, this.columnOffset);
	}

	/// <summary>
	/// Replace the columns of the given expressions by the cached values.
	/// </summary>
	protected virtual void ApplyResolvers(SqlValueCache cAN, ExpressionList<ColumnSource> arx) {
	    ColumnSource key;
	    bool test;
	    var Py = arx.GetCursor();
	    try {
		while (Py.MoveNext()) {
		    key = Py.Current;
		    this.ResolveCachedValue(cAN, key);
		}
	    } finally {
		test = Py == null;
		if (!test) {
		    ((System.IDisposable)Py).Dispose();
		}
	    }

	}

	/// <summary>
	/// Replace the leaf expressions found in the cache by constant nodes holding the cached value.
	/// </summary>
	/// <param name="ant">The value cache</param>
	/// <param name="cjh">The expression</param>
	private void ResolveCachedValue(SqlValueCache ant, ColumnSource cjh) {
	    ColumnSource lhs;
	    EvdeFen.Sql.SqlValue rhs;
	    bool bl = cjh.GetOperands() == null;
	    if (!bl) {
		var Py = cjh.GetOperands().GetCursor();
		try {
		    while (Py.MoveNext()) {
			lhs = Py.Current;
			this.ResolveCachedValue(ant, lhs);
		    }

		}
		finally {
		    bl = Py == null;
		    if (!bl) {
			((System.IDisposable)Py).Dispose();
		    }
		}
	    } else {
		rhs = ant.Find(cjh);
		bl = rhs == null;
		if (!bl) {
		    // A leaf found in the cache is swapped in its parent for a constant, which is why a
		    // leaf must have a parent here.
		    cjh.GetSource().ReplaceOperand((Expression)cjh, new ConstantNode(new EvdeFen.Sql.SqlValueExpression(rhs), cjh.GetSource(), cjh.GetAlias()));
		}
	    }
	}
	#endregion

	private sealed class RowCostTracker {

	    private float acceleration;
	    private int pagesPerBlock;
	    private int cycle;
	    private long[] ticks = new long[2];
	    private float[] timePerRow = new float[2];
	    private float[] timeDelta = new float[2];
	    /// <summary>
	    /// The step is the unit used to grow or shrink the pages per block.
	    /// </summary>
	    private int step = RowCostTracker.DefaultStep;
	    private int treatedRows = 0;
	    private int rowDelta = 0;
	    /// <summary>
	    /// Every tracker takes the next value of a static counter shared by all trackers of this
	    /// closed generic type. It is used only to tell nodes apart in the log. The increment is
	    /// not synchronized.
	    /// </summary>
	    private int id = ++PagedJoinQuery<TResult>.trackerCount;

	    private static int DefaultStep = 2;

	    public RowCostTracker() {
	    }

	    private float GetTimePerRow() {
		float c = timePerRow[1];
		return c;
	    }

	    private float GetTimeDelta() {
		float c = timeDelta[1];
		return c;
	    }

	    private float GetAcceleration() {
		float c = acceleration;
		return c;
	    }

	    public void MarkCycle(int c) {
		ticks[1] = System.DateTime.Now.Ticks;
		cycle++;
		pagesPerBlock = c;
	    }

	    public void SetRowsCount(int c) {
		pagesPerBlock = c;
	    }

	    public void Sample() {
		ticks[0] = ticks[1];
		ticks[1] = System.DateTime.Now.Ticks;
		timePerRow[0] = timePerRow[1];
		// Time per row is measured in ticks over the rows treated in the last block. When no rows
		// were treated, a large divisor of 1000000 keeps the quotient small instead of dividing by
		// zero. Example: 5000 ticks over 50 rows gives 100 ticks per row.
		timePerRow[1] = (float)(ticks[1] - ticks[0]) / (float)(treatedRows == 0 ? 1000000 : treatedRows);
		timeDelta[0] = timeDelta[1];
		// This is the change in time per row divided by the change in row count, again with a
		// large divisor when the row count did not change.
		timeDelta[1] = (timePerRow[1] - timePerRow[0]) / (rowDelta == 0 ? 1000000 : rowDelta);
		// The sign flips when the row count shrank, so that acceleration always reads in the
		// direction of growing blocks.
		acceleration = (timeDelta[1] - timeDelta[0]) * (rowDelta >= 0 ? 1 : -1);
	    }

	    public void SetTreatedRows(int c) {
		// RowDelta is computed before treatedRows is overwritten, so it holds the difference from
		// the previous block's count.
		rowDelta = c - treatedRows;
		treatedRows = c;
	    }

	    public int ComputeBatchSize() {
		int size = pagesPerBlock;
		float delta = GetTimeDelta();
		float accel = this.GetAcceleration();
		// Size is pages per block. If the time per row is speeding up (negative acceleration), or
		// growth is slowing while time per row still falls, the block grows by twice the step.
		// Example: 4 pages with step 2 becomes 8. If both acceleration and delta are positive it
		// shrinks by one step, but only while it stays above the step, so it never falls to zero
		// or below.
		bool bl = accel < 0f || (accel > 0f && delta < 0f);
		if (bl) {
		    size += step * 2;
		}
		else {
		    bl = accel > 0f && delta > 0f;
		    if (bl) {
			bl = size > step;
			if (bl) {
			    size -= step;
			}
		    }
		}

		bl = QueryCommand.IsLoggingEnabled();
		if (bl) {
		    string message = string.Format("[table:{0}; cycle:{1}] time_per_row={2}, treated_rows={3}, new_pages_per_block={4}",
						   id, cycle, GetTimePerRow(), treatedRows, size);
		    QueryCommand.WriteInfoLog("Joining:" + message);
		}

		return size;
	    }
	}
    }
}
