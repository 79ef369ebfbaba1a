/*
 * Serves query rows in two ways. ProxyResultSet forwards each call to an inner result set, reports
 * every row reached and the close through callbacks, and turns failures there into NamedException.
 * PagedResultSet moves a page-relative cursor over a page of Binding rows. It takes later pages
 * from an IRowQueue after notifying next-page watchers, or replays them from an optional
 * PageCache, and pageRowStart + rowIndex gives the absolute row. BindColumns runs for each newly
 * fetched page, because ReadValue uses its bindings to pull a column's raw text before converting
 * it to the requested type code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using EvdeFen.Sql;
namespace SqlFunctions
{
/// <summary>
/// Wrapper for a result set that reports each row read and the closing of the result set.
/// </summary>
sealed class ProxyResultSet : IResultSet
{
private IResultSet inner;
private Action<IResultSet> rowCallback = null;
private Action<bool> closeCallback = null;
private Action<bool> errorCallback = null;
/// <summary>
/// The second delegate serves as both close and error callback: Close passes true, and a failed row
/// callback passes false.
/// </summary>
public ProxyResultSet(IResultSet resultSet, Action<IResultSet> action, Action<bool> action2)
{ inner=resultSet; rowCallback=action; errorCallback=closeCallback=action2; }
private ProxyResultSet() 
{
}
/// <summary>
/// Backward moves are not passed on to the inner result set; this returns false without moving, as
/// Absolute does.
/// </summary>
public bool Previous()
{
  var result = false;
  return result;
}

public bool Next()
{
  // The inner set advances first, so the row callback sees the new row and is skipped once the
  // rows run out.
  var flag = inner.Next();
  
try
{
    if (flag && rowCallback!=null)
  {
        rowCallback.Invoke(inner);
      }
  }
  catch (Exception ex)
  {
    
// Errors from the error callback are swallowed, so the row callback's exception is the one
// rethrown.
try
{
      if (errorCallback!=null)
  {
        errorCallback.Invoke(false);
      }
    }
    catch (Exception)
{ }

    throw new NamedException("ProxyResultSet", ErrorFormatter.k(ex));
  }
  var result = flag;
  return result;
}

public bool Absolute(int i)
{
  var result = false;
  return result;
}

public void Close()
{
  
try
{
    // The close callback runs before the inner set closes; if it throws, inner.Close is not
    // reached and the error is wrapped.
    if (closeCallback!=null)
  {
        closeCallback.Invoke(true);
      }
    inner.Close();
  }
  catch (Exception ex)
  {
    throw new NamedException("ProxyResultSet", ErrorFormatter.k(ex));
  }
}

public ColumnInfo[] GetMetadata()
{
  ColumnInfo[] result = inner.GetMetadata();
  return result;
}

public object GetValue(int i)
{
  var value = inner.GetValue(i);
  var result = value;
  return result;
}

public object GetValue(int i, int j)
{
  var value = inner.GetValue(i,j);
  var result = value;
  return result;
}

public int GetColumnCount()
{
  int columnCount = inner.GetColumnCount();
  return columnCount;
}

public int GetRowsAffected()
{
  int rowsAffected = inner.GetRowsAffected();
  return rowsAffected;
}

public void AddNextPageWatcher(INextPageWatcher nextPageWatcher)
{
  inner.AddNextPageWatcher(nextPageWatcher);
}

}
/// <summary>
/// Result set over pages of rows, with optional caching of the pages read and
/// conversion of the row values to the requested types.
/// </summary>
class PagedResultSet: ResultSetBase, INextPageWatcher, IPageResult
{
/// <summary>
/// Maps one statement column to where its value lies in a row: columnIndex is a position in array
/// rows, or -1, in which case accessor resolves the value by path.
/// </summary>
internal sealed class ColumnBinding
{
public int columnIndex;
public ParseState accessor;
}

internal sealed class CachedPage: CacheEntry
{
public ColumnBinding[] bindings = null;
public ExpressionList<Binding> rows = null;
private int size;
public CachedPage(ColumnBinding[] columnBindings, ExpressionList<Binding> pageRows)
{ bindings=columnBindings; rows=pageRows; size=pageRows.GetCount(); }
/// <summary>
/// Drops the rows but keeps size, so GetSize still reports the page's original row count after
/// eviction.
/// </summary>
public override void Evict()
{
    rows = null;
  }

public override int GetSize()
{
  var i = size;
  return i;
}

}
/// <summary>
/// The page being read; LoadNextPage, MoveToFirstPage and Close replace it whole.
/// </summary>
private ExpressionList<Binding> pageRows;
private IRowQueue rowQueue;
private ColumnBinding[] columnBindings;
private PageCache pageCache;
private bool keepOriginalColumnCase;
private bool useTableAlias;
private bool traceCursor;
private StreamWrapper blobStream;
private int blobRowNumber;
private int blobColumnIndex;
private object[] blobCache;
private int rowsAffected = -1;
/// <summary>
/// Absolute index of the current page's first row; it grows by each page's row count as pages are
/// left behind.
/// </summary>
private int pageRowStart = 0;
/// <summary>
/// Row count from which ReadValue replaces non-key values read as type 16; -1 turns this off.
/// </summary>
private int trialRowLimit = -1;
/// <summary>
/// Index within pageRows; -1 means before the first row, where ReadValue refuses to read.
/// </summary>
protected internal int rowIndex = -1;
/// <summary>
/// Position of the current page in pageCache; LoadNextPage raises it on every call, even when no
/// page follows.
/// </summary>
private int pageIndex = 0;
protected internal ExpressionList<INextPageWatcher> nextPageWatchers = new ExpressionList<INextPageWatcher>();
public PagedResultSet()
{
}

/// <summary>
/// Defaults: no rows-affected count, no page cache, column names lowercased, and table aliases used
/// for join keys.
/// </summary>
public PagedResultSet(ExpressionList<Binding> rows, SqlStatement statement, CacheDataConnection connection, StatementBase owner): this(rows, statement, connection, owner, -1, false, false, true)
{
}

public PagedResultSet(ExpressionList<Binding> rows, SqlStatement statement, CacheDataConnection connection, StatementBase owner, int affected, bool caching, bool keepOriginalColumnCase, bool useTableAlias): base(statement, connection, owner)
{
    pageRows = rows;
    rowsAffected = affected;
    trialRowLimit = connection == null ? -1 : connection.LogLevel;
    this.keepOriginalColumnCase = keepOriginalColumnCase;
    this.useTableAlias = useTableAlias;
    blobRowNumber = -1;
    blobColumnIndex = -1;
    traceCursor = false;
    // Must follow the assignment of pageRows, because BindColumns reads the first row's name
    // table.
    BindColumns();
    if (connection != null)
    {
        if (caching)
        {
          pageCache = new PageCache();
          // The first page is stored as page 0, so MoveToFirstPage and the page indices in
          // LoadNextPage line up with the cache.
          pageCache.AddPage(new CachedPage(columnBindings, pageRows));
        }
        // Cursor tracing needs verbosity 5 or more and a log file path.
        traceCursor = connection.GetVerbosity() >= 5 && !Utilities.IsNullOrEmpty(connection.GetLogFilePath());
      }
  }

public PagedResultSet(IRowQueue streamParser, SqlStatement statement, CacheDataConnection connection, StatementBase owner, int affected, bool caching, bool keepOriginalColumnCase, bool useTableAlias): base(statement, connection, owner)
{
    this.rowQueue = streamParser;
    // The first page comes straight from the queue; traceCursor keeps its default false here.
    pageRows = this.rowQueue.GetPending();
    rowsAffected = affected;
  trialRowLimit = connection == null ? -1 : connection.LogLevel;
  this.keepOriginalColumnCase = keepOriginalColumnCase;
    this.useTableAlias = useTableAlias;
  blobRowNumber = -1;
  blobColumnIndex = -1;
  BindColumns();
    if (connection != null)
  {
        if (caching)
    {
      pageCache = new PageCache();
      pageCache.AddPage(new CachedPage(columnBindings, pageRows));
    }
  }
}
public override void AddNextPageWatcher(INextPageWatcher watcher)
{
  // Null and already registered watchers are ignored, so each is notified once per page.
  if (watcher == null)
    {
      return;
    }
  if (!nextPageWatchers.Contains(watcher))
  {
    nextPageWatchers.Add(watcher);
  }
}

public override bool Previous()
{

  if (pageRows == null)
  {
    return false;
  }

  // Moves back only within the current page; at its first row this returns false even when earlier
  // pages were read.
  if (rowIndex > 0)
  {
    rowIndex--;
    return true;
  }
  else
  {
    return false;
  }
}

public override bool Next()
{
  if(traceCursor)
  {
    var i = (pageRows == null) ? 0 : pageRows.GetCount();
    // Logs rowIndex + 1 of the page size before moving, so the first call on a page shows 0.
    Context.SetAttribute("QueryRS.Cursor: " + (rowIndex + 1) + " of " + i, 6);
  }

  if (pageRows == null)
  {
    return false;
  }

  // With 3 rows on the page, rowIndex 0 and 1 step forward here, while rowIndex 2 asks
  // LoadNextPage for the next page.
  if (rowIndex < pageRows.GetCount() - 1)
  {
    rowIndex++;
    return true;
  }
  else
  {
    return LoadNextPage();
  }
}

public override bool Absolute(int row)
{
  // A rewind to -1 with a page cache reloads page 0, and it returns false when any cached page was
  // evicted.
  if (pageCache != null && row == -1 && pageCache.GetPageCount() > 0)
    {
        return MoveToFirstPage();
    }

    if (row == -1)
    {
        // Without a cache, a rewind is possible only while still on the first page, since later
        // pages cannot be read again.
        if (this.pageIndex > 0)
        {
          return false;
        }
        else
        {
          this.pageIndex = 0;
          this.pageRowStart = 0;
          rowIndex = -1;
        }
    }
    // row is absolute: with pageRowStart 100 and 50 rows on the page, row 120 gives rowIndex 20,
    // and row 160 throws.
    int i = row - this.pageRowStart;
    if (i >= -1 && i < pageRows.GetCount())
    {
        rowIndex = i;
        return true;
    }
    else
    {
      throw new NamedException("QueryResultSet", ErrorFactory.f("Index out of range: The index must be between 1 and {0}.", new object[] { 0, pageRows.GetCount() }));
    }
}

public override void Close()
{
  columnBindings = null;
  pageRows = null;
  rowIndex = -1;
  this.pageRowStart = 0;
  pageCache = null;
  this.pageIndex = 0;
  rowsAffected = -1;
    ReleaseBlob();
    if (rowQueue != null)
    {
      // After every cursor field is reset and the cache is dropped, the row queue gets Enqueue
      // before the base close.
      rowQueue.Enqueue();
    }
    base.Close();
}

public override int GetRowCount()
{
  // Zero-based absolute row: pageRowStart 100 with rowIndex 5 gives 105, and before the first row
  // of page 0 it is -1.
  var i = this.pageRowStart + rowIndex;
  return i;
}

public override ResultSetBase Duplicate()
{
  // The duplicate gets no row queue, watchers or blob state, and its trialRowLimit stays -1. It
  // can therefore move only over its current page and pages in the shared cache.
  var queryResultSet = new PagedResultSet();
  CopyStateTo(queryResultSet);
  ResultSetBase result = queryResultSet;
  return result;
}

public override int GetRowsAffected()
{
  var i = this.rowsAffected;
  return i;
}

/// <summary>
/// Lets this set act as a watcher of another source by passing the notice on to each registered
/// watcher.
/// </summary>
public void OnNextPage()
{
  for (int i = 0; i < nextPageWatchers.GetCount(); i++)
    {
        nextPageWatchers.GetAt(i).OnNextPage();
    }
}

/// <summary>
/// Accepts -1 through the page's row count minus one; anything else leaves rowIndex unchanged and
/// returns false.
/// </summary>
public bool SetIndexWithinPage(int rowNum)
{
  if (rowNum >= -1 && rowNum < GetRowsInPage())
  {
    rowIndex = rowNum;
    return true;
  }
  else
  {
    return false;
  }
}

public void SetCacheSize(int size)
{
  if (pageCache != null)
  {
    pageCache.SetMaxPageCount(size);
  }
}

public int GetCacheSize()
{
  int result;
  if (pageCache != null)
  {
    result = pageCache.GetMaxPageCount();
  }
  else
  {
    result = 0;
  }
  return result;
}

public int GetRowsInPage()
{
  int result;
  if (pageRows != null)
  {
    result = pageRows.GetCount();
  }
  else
  {
    result = 0;
  }
  return result;
}

public bool MoveToFirstPage()
{
  // Page 0 is reloaded only when the cache has evicted nothing, since an evicted page has lost its
  // rows.
  if (pageCache != null && pageCache.GetEvictedCount() == 0)
  {
    CachedPage page = (CachedPage)pageCache.GetPage(0);
    columnBindings = page.bindings;
    pageRows = page.rows;
    this.pageIndex = 0;
    this.pageRowStart = 0;
    rowIndex = -1;
    return true;
  }
  else
  {
    return false;
  }
}

public bool NextPage()
{
    return LoadNextPage();
}

public bool IsPagingSupport()
{
  var result = true;
  return result;
}

public Binding GetCurrentRow()
{
  if (pageRows == null)
  {
    return null;
  }
  if (rowIndex == -1)
  {
    return null;
  }
  return pageRows.GetAt(rowIndex);
}

protected internal override void CopyStateTo(ResultSetBase result)
{
  var queryResultSet = (PagedResultSet)result;
  queryResultSet.rowsAffected = rowsAffected;
  // The duplicate gets its own list of the page's rows, while the column bindings array and the
  // page cache are shared by reference.
  queryResultSet.pageRows = new ExpressionList<Binding>();
    queryResultSet.pageRows.AddRange(pageRows);
    queryResultSet.columnBindings = columnBindings;
    queryResultSet.rowIndex = rowIndex;
    queryResultSet.pageRowStart = pageRowStart;
  queryResultSet.pageCache = pageCache;
  queryResultSet.pageIndex = pageIndex;
    base.CopyStateTo(result);
}

/// <summary>
/// Used internally only.
/// </summary>
protected internal override object ReadValue(int columnIndex, int type, int flags)
{
  // A row must have been reached by Next or a positioning call first.
  if (rowIndex == -1)
  {
    throw new NamedException("CBaseResultSet", ErrorFactory.f("You must iterate through the result set and check for the next row before reading from it.", new object[0]));
  }

  var sqlColumn = Statement.GetColumns().Get(columnIndex);
  var metadata = sqlColumn.GetMetadata();
  
  // A column without metadata, or a missing page or row, reads as null.
  if (metadata==null || pageRows==null || pageRows.GetAt(rowIndex)==null)
  {
    return null;
  }

  var column = columnBindings[columnIndex];
  var num = column.columnIndex;
  string str = null;
  Binding row = pageRows.GetAt(rowIndex);

  // Past trialRowLimit rows, non-key columns read as type 16 get placeholder text instead of the
  // stored data.
  if (trialRowLimit != -1 && GetRowCount() >= trialRowLimit && type == 16 && !metadata.GetInfo().GetIsKey())
  {
    str = "N/A-Trial Version";
    if (metadata.GetInfo().GetColumnSize() < "N/A-Trial Version".Length)
    {
      // A column of size 10 gets the first 9 characters of the placeholder.
      str = "N/A-Trial Version".Substring(0, metadata.GetInfo().GetColumnSize() - 1);
    }
  }

  else if (num > -1)
  {
    // A bound position reads that element of the row's array list, leaving str null when the row
    // is shorter.
    var arrayList = row.GetArrayList();
    if (arrayList.Count > num)
    {
      str = (string)arrayList[num];
    } 
  }
  else if (!row.IsArray())
  {

      // Rows that are not arrays are resolved by the column's path accessor; an array row with no
      // bound position leaves str null.
      str = ((Asn1Codec.AttributeItem)row).GetNode().ResolveValue(column.accessor, true);
  }

  if (metadata.Formula != null && metadata.EvaluateFormula)
  {
    try
    {
      // -99 stands for no known return type, so without a function the result is always formatted
      // to text. When the function's type matches the requested type, the evaluated value is
      // returned as is.
      int num2 = -99;
      IFunction function = metadata.Formula.GetFunction();
      if (function != null)
      {
        num2 = metadata.Formula.GetFunction().GetReturnDataType();
      }
      var value = metadata.Formula.Evaluate(row);
      if (num2 == type)
      {
        return value;
      }
      str = TextFormat.FormatValue(value);
    }
    catch (Exception ex)
    {
      throw new NamedException("", ErrorFormatter.k(ex));
    }
  }
  else if (metadata.SqlConstant != null && metadata.EvaluateConstant)
  {
    // A constant column takes its text from the SQL constant, overriding whatever the row held.
    str = metadata.SqlConstant.GetValueAsString(null);
  }
  
  var info = metadata.GetInfo();

  if (type == 1)
    {
    // A blob read happens only for requested type 1 on columns of data type 1 with binary data
    // type 3, and only when an owner supplies a handler; otherwise conversion goes on below.
    if (info.GetDataType() == 1 && info.GetBinaryDataType() == 3)
    {
      BinaryHandler handler = (Owner == null) ? null : Owner.GetBinaryHandler();
      if (handler != null)
      {
        return ReadBlob(handler, info, columnIndex, str);
      }
    }
  }

  try
  {
    if (type == 16)
    {
      if (info != null)
      {
        var dataType = info.GetDataType();
                // For type 16 the result is text: data types 6, 5 and 17 are parsed to a DateValue
                // and reformatted, type 1 returns str unchanged, and others are converted and
                // formatted.
                if (dataType == 6)
        {
          if (Utilities.ParseBool(info.GetExtraInfo("useIndependentTime"), false))
          {
            var dateValue = (DateValue)TextFormat.ConvertByTypeCode(str, dataType, flags, false);
            return ValueFormat.FormatValue(dateValue);
          }

                    var dateValue2 = (DateValue)TextFormat.ConvertValue(str, dataType, flags);
          return ValueFormat.FormatValue(dateValue2);
        }

        if (dataType == 5)
        {
          var dateValue2 = (DateValue)TextFormat.ConvertValue(str, dataType, flags);
          return ValueFormat.FormatValueWithFormat(dateValue2, "yyyy-MM-dd");
        }

        if (dataType == 17)
        {
          var dateValue2 = (DateValue)TextFormat.ConvertValue(str, dataType, flags);

          // Fractional seconds are shown only when present: 500 ms gives HH:mm:ss.fff, and 0 ms
          // gives HH:mm:ss.
          var dateFormatStr = (dateValue2.Millisecond() > 0) ? "HH:mm:ss.fff" : "HH:mm:ss";
          return ValueFormat.FormatValueWithFormat(dateValue2, dateFormatStr);
        }

        if (dataType == 1)
        {
          return str;
        }

                var parsed = TextFormat.ConvertValue(str, dataType, flags);
        return ValueFormat.FormatValue(parsed);
      }
    }
    else if (type == 5 || type == 6 || type == 17)
    {
      if (info != null)
      {
        // An empty value for type 5, 6 or 17 becomes the minimum DateValue when the
        // MinimumDateTime property is set, null for nullable columns, and the minimum DateValue
        // otherwise.
        if (str == null || str.Equals(""))
        {
          if (this.Context.GetBooleanProperty("MinimumDateTime", false))
          {
            return new DateValue(1, 1, 1, 0, 0, 0, 0);
          }

          if (info.GetIsNullable())
          {
            return null;
          }

          return new DateValue(1, 1, 1, 0, 0, 0, 0);
        }
        else
        {
          var dataType = info.GetDataType();

          var independentTime = false;
          // The useIndependentTime extra info is read only for data type 6 and switches to
          // ConvertByTypeCode.
          if (dataType == 6)
          {
            independentTime = Utilities.ParseBool(info.GetExtraInfo("useIndependentTime"), false);
          }

          if (independentTime)
          {
            return TextFormat.ConvertByTypeCode(str, dataType, flags, false);
          }

                    // Conversion uses the column's data type rather than the requested type for
                    // data types 5 and 6, or when type 17 was requested.
                    if (dataType == 5 || dataType == 6 || type == 17)
          {
            return TextFormat.ConvertValue(str, dataType, flags);
          }
        }
      }
    }

    // Everything not returned above, including a null info, converts str by the requested type
    // code.
    return TextFormat.ConvertValue(str, type, flags);
  }
  catch (Exception ex2)
  {
    // For types that IsTypeIgnored accepts, a conversion error is recorded on the context and the
    // value reads as null; other errors propagate.
    if (IsTypeIgnored(type))
        {
      if (this.Context != null)
      {
        this.Context.SetAttribute(ErrorFormatter.k(ex2), 0);
      }
      return null;
    }

        throw ex2;
  }
}

/// <summary>
/// Returns the current page
/// </summary>
/// <returns>The current page</returns>
internal ExpressionList<Binding> GetRows()
{
  return pageRows;
}

/// <summary>
/// Returns the current page row count
/// </summary>
/// <returns>The current page row count</returns>
public override int GetPageIndex()
{
  return (pageRows == null) ? 0 : pageRows.GetCount();
}
/// <summary>
/// Cache and initialize the columns, including calculating a cursor
/// to the right columns.
/// </summary>
protected internal void BindColumns()
{
    // When the first row is an array, its hashtable maps column names to positions; otherwise the
    // bindings fall back to path accessors.
    Hashtable hashtable = null;
    if (pageRows != null && pageRows.GetCount() > 0 && pageRows.GetAt(0).IsArray())
    {
        hashtable = pageRows.GetAt(0).GetHashtable();
    }

    if (Statement == null)
  {
        columnBindings = new ColumnBinding[0];
      return;
  }
  // One binding per statement column, in the statement's column order, so ReadValue indexes both
  // by the same column index.
  columnBindings = new ColumnBinding[Statement.GetColumns().Size()];

  bool flag = Statement.IsJoinQuery();

  for (int i = 0; i < Statement.GetColumns().Size(); i++)
  {
    var binding = new ColumnBinding();
    var metadata = Statement.GetColumns().Get(i).GetMetadata();

    if (hashtable != null && metadata.OriginalName != null)
    {
      string str;
      // In a join, unless case is kept or the column is a formula, the key is table.name in lower
      // case: table Users, column Name gives users.name. The alias replaces the table name when
      // useTableAlias is set.
      if (!keepOriginalColumnCase && flag && metadata.Formula == null)
      {
                var s = useTableAlias ? metadata.GetInfo().GetTableAlias() : metadata.GetInfo().GetTableName();
                str = (s + "." + metadata.OriginalName).ToLower();
      }
      else
      {
        str = metadata.OriginalName.ToLower();
      }

      object obj = null;
      // The lowercased key is tried first, then OriginalName exactly as spelled; no match leaves
      // columnIndex at -1.
      if (hashtable.ContainsKey(str))
      {
        obj = hashtable[str];
      }
      else if (hashtable.ContainsKey(metadata.OriginalName))
      {
        obj = hashtable[metadata.OriginalName];
      }
      
            if (obj != null)
      {
        binding.columnIndex = (int)obj;
      }
      else
      {
        binding.columnIndex = -1;
      }
    }
    else
    {
      binding.columnIndex = -1;
      string str;
      if (flag)
      {
        // Join columns without their own table name fall back to the statement's table.
        var obj = metadata.GetInfo().GetTableName();
        if (obj == null)
        {
            var table = Statement.GetTable();
          if (table != null)
          {
            obj = table.GetName();
          }
        }
        str = obj + "." + metadata.OriginalName;
      }
      else
      {
        str = metadata.OriginalName;
      }
      if (str != null)
      {
        str = Utilities.ToSnakeCase(str, true);
          if (metadata != null)
          {
            // If the snake-case path of the qualified name cannot be parsed, OriginalName itself
            // is rewritten to snake case in the metadata and parsed alone. Every later read of
            // that metadata sees the rewritten name.
            binding.accessor = StringHelpers2.ParseUri(str);
            if (binding.accessor == null)
            {
                metadata.OriginalName = Utilities.ToSnakeCase(metadata.OriginalName);
                binding.accessor = StringHelpers2.ParseUri(metadata.OriginalName);
            }
          }
      }
    }
    columnBindings[i] = binding;
  }

}

private bool LoadNextPage()
{
  // pageIndex rises before the cache check, so cached page n is served whenever n is below the
  // page count.
  this.pageIndex++;
  if (pageCache != null && this.pageIndex < pageCache.GetPageCount())
  {
    CachedPage page = (CachedPage)pageCache.GetPage(this.pageIndex);
    // The offset grows by the size of the page being left: leaving a 50-row page at offset 100
    // puts the next page at 150.
    this.pageRowStart += (pageRows == null) ? 0 : pageRows.GetCount();
    columnBindings = page.bindings;
    pageRows = page.rows;
    rowIndex = 0;
    return true;
  }
  else
  {
    ExpressionList<Binding> vector = this.FetchNextRows();

    // At the end the page becomes an empty list with rowIndex 0; the offset is not advanced, and
    // pageIndex stays raised.
    if (vector == null || vector.GetCount() == 0)
    {
      pageRows = new ExpressionList<Binding>();
      rowIndex = 0;
      return false;
    }
    else
    {
      this.pageRowStart += (pageRows == null) ? 0 : pageRows.GetCount();
      pageRows = vector;
      // A freshly fetched page is rebound, since its first row may carry a different name table,
      // and its bindings are cached with it.
      BindColumns();
      rowIndex = 0;

      if (pageCache != null)
      {
        pageCache.AddPage(new CachedPage(columnBindings, pageRows));
      }

                return true;
    }
  }
}

private ExpressionList<Binding> FetchNextRows()
{
  // Without a row queue, as in duplicates or the list-based constructor, there is nothing more to
  // fetch.
  if (rowQueue == null)
    {
        return null;
    }

    try
    {
        // Rows are taken only when the queue reports IsEmpty as true; otherwise null ends the
        // iteration. Watchers hear of the page before GetPending is called.
        if (!rowQueue.IsEmpty())
        {
            return null;
        }
        for (int i = 0; i < nextPageWatchers.GetCount(); i++)
        {
          nextPageWatchers.GetAt(i).OnNextPage();
        }
        return rowQueue.GetPending();
    }
    catch (Exception ex)
    {
        // The message is recorded on the context before the error is wrapped and rethrown.
        Context.SetAttribute("Error: " + Utilities.GetMessage(ex), 0);
    throw new NamedException("", ErrorFormatter.k(ex));
  }
}

private object ReadBlob(BinaryHandler handler, ColumnInfo columnInfo, int columnIndex, string text)
{
  object blob;
  // blobCache holds one slot per column for the row at blobRowNumber, and moving to another row
  // discards it.
  if (blobCache == null || blobRowNumber != GetRowCount())
  {
    blobCache = new object[GetColumnCount()];
  }
  else
  {
    blob = blobCache[columnIndex];
    if (blob != null && blob is byte[])
    {
      return blob;
    }
    // DBNull.Value marks a column whose handler returned null, so the handler is not called again
    // for that row.
    if (blob!=null && blob == System.DBNull.Value)
    {
      return null;
    }
  }

  // The handler receives a fresh Binding whose Value field holds the column's raw text.
  Binding current = ReaderFactory.CreateReader();
  current.SetStringField("Value",text);
  
  blob = handler.MapColumn(Context, columnInfo, current);
  blobRowNumber = GetRowCount();
  blobColumnIndex = columnIndex;

  if (blob != null)
  {
    var memoryStream = new MemoryStream();

        var inputStream = (StreamWrapper)blob;
        var array = new byte[1024];
        while (true)
    {
            // The handler's result is cast to StreamWrapper, drained in 1024-byte chunks into
            // memory and then closed, so callers get a byte array rather than the stream.
            var num = inputStream.ReadRange(array, 0, 1024);
      if (num <= 0)
      {
        break;
      }
      memoryStream.Write(array, 0, num);
    }    

    inputStream.Close();
    blob = memoryStream.ToArray();
  }
  blobCache[columnIndex] = ((blob == null) ? DBNull.Value : blob);

  return blob;
}

private void ReleaseBlob()
{
  // Errors from closing blobStream are ignored and the field is cleared either way; the blob cache
  // and row markers are reset along with it.
  if (blobStream != null)
  {
    try
    {
      blobStream.Close();
    }
    catch (Exception)
    {
    }
    finally
    {
      blobStream = null;
    }
  }
  blobRowNumber = -1;
  blobColumnIndex = -1;
  blobCache = null;
}
}
}
