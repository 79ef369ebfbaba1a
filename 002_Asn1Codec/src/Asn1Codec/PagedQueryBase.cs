/*
 * Reads query results one page at a time behind the IItemReader interface. PagedQueryBase holds
 * the query inputs. Its GetRows fetches a page and, on the first page only, either splits off the
 * leading rows flagged "@isschema" into DataRows or builds a column schema. It also trims the
 * cached rows to suit the paging mode. ThreadedPagedQuery fetches pages through a fixed pool of
 * PageWorker slots, and a background thread starts the next request whenever a response carries a
 * "rows@next" key. SequentialPagedQuery sends one request per page, passing the previous page's
 * key in a copy of the properties. QueryChain runs several queries in turn, and callers alternate
 * GetRows with MoveNextPage, which clears CachedRows so the next GetRows fetches again.
 */
using EvdeFen.Sql;
using MelmeTro;
using System;
using System.CodeDom;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Web;

namespace Asn1Codec
{
	/// <summary>
	/// Subclasses supply FetchPage and MoveNextPage. GetRows keeps returning CachedRows until
	/// something sets it back to null.
	/// </summary>
	public abstract class PagedQueryBase : IItemReader
	{
		/// <summary>
		/// In both subclasses, a true result also sets CachedRows to null, so the following GetRows
		/// call fetches a new page.
		/// </summary>
		public abstract bool MoveNextPage();

		/// <summary>
		/// ThreadedPagedQuery returns null here for a worker whose page has already been read, so
		/// callers must allow a null page.
		/// </summary>
		protected internal abstract TypedList<MelmeTro.MIRORELItem> FetchPage();

		protected internal PagedQueryBase(DataAccessBase dataAccess, ApiServerConnectionBase connection, BaseDataStatement statement, EvdeFen.Sql.SQLQuery query, QueryParameterCollection parameters, int pagingMode, object userState, int commandTimeout, LookupMode listener, ObjectHashtable properties)
		{
			this.QueryFactory = dataAccess;
			this.Connection = connection;
			this.PagingOptions = statement;
			this.Query = query;
			this.Parameters = parameters;
			this.PagingMode = pagingMode;
			this.UserState = userState;
			this.CommandTimeout = commandTimeout;
			this.Listener = listener;
			this.Properties = properties;
			this.IsComplete = false;
			// CommandType is compared with 1 in GetRows to detect passthrough queries.
			this.CommandType = query.GetCommandType();
		}

		/// <summary>
		/// Clear empties the list but leaves CachedRows non-null, so a GetRows call after Reset
		/// returns the empty list without fetching.
		/// </summary>
		public virtual void Reset()
		{
			if (this.CachedRows != null)
			{
				this.CachedRows.Clear();
			}
		}

		public TypedList<MelmeTro.MIRORELItem> GetDataRows()
		{
			return this.DataRows;
		}

		/// <summary>
		/// Set only by the GetRows branch for exec, callable or statement-less queries; otherwise
		/// it stays null.
		/// </summary>
		public ColumnInfoCollection GetSchema2()
		{
			return this.Schema;
		}

		/// <summary>
		/// Returns the cached page if there is one; otherwise it fetches a page, post-processes the
		/// first page by schema source and paging mode, and caches the result.
		/// </summary>
		public TypedList<MelmeTro.MIRORELItem> GetRows()
		{
			object obj;
			if (this.CachedRows != null)
			{
				obj = this.CachedRows;
			}
			else
			{
				object obj2 = this.FetchPage();
				// IsComplete marks that the first page has been processed; later pages are cached
				// exactly as fetched, with no schema work and no mode trimming.
				if (!this.IsComplete)
				{
					// Passthrough applies only when CommandType is 1 and the connection property
					// parses as true; an unparsable or missing value counts as false.
					bool flag = this.CommandType == 1 && StringUtil.ParseBool(this.Connection.GetConnectionProperty(ConnectionOptions4.QueryPassthroughSetting), false);
					// The schema comes from metadata only for non-passthrough queries that are
					// exec or callable, or that have no parsed statement.
					bool flag2 = !flag && (this.Query.GetQuery().GetExec() != null || this.Query.GetQuery().GetCallable() != null || this.Query.GetQuery().GetStatement() == null);
					// Schema rows sent by the server take priority over building a schema from
					// metadata.
					if (this.HasSchemaRow(obj2 as TypedList<MelmeTro.MIRORELItem>))
					{
						bool inSchema = true;
						this.DataRows = new TypedList<MelmeTro.MIRORELItem>();
						object obj3 = new TypedList<MelmeTro.MIRORELItem>();
						int num = 0;
						// Leading "@isschema" rows go to DataRows. Once a plain row follows them,
						// inSchema turns false and later flagged rows count as data. For example,
						// rows S,S,D,S give DataRows S,S and data D,S.
						while (num < ((TypedList<MelmeTro.MIRORELItem>)obj2).GetCount())
						{
							object obj4 = (obj2 as TypedList<MelmeTro.MIRORELItem>).Get(num);
							if (inSchema && ((MelmeTro.MIRORELItem)obj4).GetAttr("@isschema") != null)
							{
								this.DataRows.Add((MelmeTro.MIRORELItem)obj4);
							}
							else
							{
								if (this.DataRows.GetCount() > 0)
								{
									inSchema = false;
								}
								(obj3 as TypedList<MelmeTro.MIRORELItem>).Add(obj4 as MelmeTro.MIRORELItem);
							}
							num++;
						}
						// With option alpha no rows are kept. With option beta only the first data
						// row is kept, and with no data rows CachedRows stays null, so GetRows
						// returns null. Any other mode keeps all data rows.
						if (CacheOptionFlags.IsOptionAlpha(this.PagingMode))
						{
							this.CachedRows = new TypedList<MelmeTro.MIRORELItem>();
						}
						else if (CacheOptionFlags.IsOptionBeta(this.PagingMode))
						{
							if ((TypedList<MelmeTro.MIRORELItem>)obj3 != null && (obj3 as TypedList<MelmeTro.MIRORELItem>).GetCount() > 0)
							{
								object obj5 = new TypedList<MelmeTro.MIRORELItem>();
								(obj5 as TypedList<MelmeTro.MIRORELItem>).Add(((TypedList<MelmeTro.MIRORELItem>)obj3).Get(0));
								this.CachedRows = obj5 as TypedList<MelmeTro.MIRORELItem>;
							}
						}
						else
						{
							this.CachedRows = (TypedList<MelmeTro.MIRORELItem>)obj3;
						}
					}
					else if (flag2)
					{
						object obj6 = null;
						// Without a parsed statement, the table name is the third identifier read
						// from the original query text, used only when at least three identifiers
						// are read.
						if (this.Query.GetQuery().GetStatement() == null)
						{
							EvdeFen.Sql.SqlTokenizer sqlTokenizer = new EvdeFen.Sql.SqlTokenizer(this.Query.GetQuery().GetOriginal());
							string[] array = IntParser.ReadIdentifiers(sqlTokenizer);
							if (array.Length >= 3)
							{
								obj6 = new EvdeFen.Sql.SqlTable(array[2]);
							}
						}
						else
						{
							obj6 = this.Query.GetQuery().GetStatement().GetTable();
						}
						// "DUMMY" stands in when no table could be found, so BuildSchema always
						// gets a table object.
						if (obj6 as EvdeFen.Sql.SqlTable == null)
						{
							obj6 = new EvdeFen.Sql.SqlTable("DUMMY");
						}
						this.Schema = this.BuildSchema(((EvdeFen.Sql.SqlTable)obj6).GetCatalog(), ((EvdeFen.Sql.SqlTable)obj6).GetSchema(), ((EvdeFen.Sql.SqlTable)obj6).GetName(), (obj2 as TypedList<MelmeTro.MIRORELItem>));
						if (CacheOptionFlags.IsOptionAlpha(this.PagingMode))
						{
							this.CachedRows = new TypedList<MelmeTro.MIRORELItem>();
						}
						else if (CacheOptionFlags.IsOptionBeta(this.PagingMode))
						{
							if ((TypedList<MelmeTro.MIRORELItem>)obj2 != null && (obj2 as TypedList<MelmeTro.MIRORELItem>).GetCount() > 0)
							{
								object obj7 = new TypedList<MelmeTro.MIRORELItem>();
								(obj7 as TypedList<MelmeTro.MIRORELItem>).Add(((TypedList<MelmeTro.MIRORELItem>)obj2).Get(0));
								this.CachedRows = (TypedList<MelmeTro.MIRORELItem>)obj7;
							}
						}
						else
						{
							this.CachedRows = (TypedList<MelmeTro.MIRORELItem>)obj2;
						}
					}
					else if (CacheOptionFlags.IsOptionAlpha(this.PagingMode))
					{
						this.CachedRows = new TypedList<MelmeTro.MIRORELItem>();
					}
					else if (CacheOptionFlags.IsOptionBeta(this.PagingMode))
					{
						if ((TypedList<MelmeTro.MIRORELItem>)obj2 != null && (obj2 as TypedList<MelmeTro.MIRORELItem>).GetCount() > 0)
						{
							object obj8 = new TypedList<MelmeTro.MIRORELItem>();
							(obj8 as TypedList<MelmeTro.MIRORELItem>).Add(((TypedList<MelmeTro.MIRORELItem>)obj2).Get(0));
							this.CachedRows = (TypedList<MelmeTro.MIRORELItem>)obj8;
						}
					}
					else
					{
						this.CachedRows = (obj2 as TypedList<MelmeTro.MIRORELItem>);
					}
					// Set after the first page whichever branch ran, so the schema and mode
					// handling happen once per reader.
					this.IsComplete = true;
				}
				else
				{
					this.CachedRows = (TypedList<MelmeTro.MIRORELItem>)obj2;
				}
				obj = this.CachedRows;
			}
			return (TypedList<MelmeTro.MIRORELItem>)obj;
		}

		/// <summary>
		/// Executes the command through a RetryingOperation and throws the first collected error;
		/// any further errors are not reported.
		/// </summary>
		protected internal static void ThrowIfErrors(CommandBase command)
		{
			IItemSource source = new RetryingOperation(command.GetConnection(), command);
			((RetryingOperation)source).Execute();
			object obj = ((RetryingOperation)source).GetErrors();
			if ((obj as TypedList<FilterCondition3>).GetCount() > 0)
			{
				throw (obj as TypedList<FilterCondition3>).Get(0);
			}
		}

		/// <summary>
		/// Reads the items before checking for errors, so any error replaces the rows that were
		/// read.
		/// </summary>
		protected internal TypedList<MelmeTro.MIRORELItem> GetResultRows(RetryingOperation operation)
		{
			object obj = operation.ReadItems();
			object obj2 = operation.GetErrors();
			if ((obj2 as TypedList<FilterCondition3>).GetCount() > 0)
			{
				throw (obj2 as TypedList<FilterCondition3>).Get(0);
			}
			return obj as TypedList<MelmeTro.MIRORELItem>;
		}

		/// <summary>
		/// Shallow copy: the new table holds the same key and value objects. A null source gives an
		/// empty table, so callers can always Put into the result.
		/// </summary>
		protected internal static ObjectHashtable CloneProperties(ObjectHashtable source)
		{
			object obj;
			if (source == null)
			{
				obj = new ObjectHashtable();
			}
			else
			{
				object obj2 = new ObjectHashtable();
				object keys = source.GetKeyList();
				while (((ArrayListEnumerator)keys).HasNext())
				{
					object key = ((ArrayListEnumerator)keys).Next();
					(obj2 as ObjectHashtable).Put(key, source.Get(key));
				}
				obj = (obj2 as ObjectHashtable);
			}
			return obj as ObjectHashtable;
		}

		/// <summary>
		/// Only the first row is checked. An MIRORELException raised while reading the attribute counts
		/// as "no schema row".
		/// </summary>
		protected internal bool HasSchemaRow(TypedList<MelmeTro.MIRORELItem> rows)
		{
			if (rows != null && rows.GetCount() > 0)
			{
				object obj = rows.Get(0);
				try
				{
					if (((MelmeTro.MIRORELItem)obj).GetAttr("@isschema") != null)
					{
						return true;
					}
				}
				catch (MelmeTro.MIRORELException)
				{
				}
			}
			return false;
		}

		/// <summary>
		/// Columns are built in two passes. The first adds procedure parameters with direction code
		/// 4, using their own names, sizes and ordinals. The second adds string columns of size
		/// "2000", numbered from 0 by num2, taken from the row attributes. The names list stops a
		/// name from being added twice.
		/// </summary>
		private ColumnInfoCollection BuildSchema(string catalog, string schema, string table, TypedList<MelmeTro.MIRORELItem> items)
		{
			LookupCollection<SpParameterInfo> parameters = this.Connection.FindProcedureParameters(catalog, schema, table);
			object obj = new TypedList<ColumnInfo>();
			object obj2 = new TypedList<string>();
			int i = 0;
			while (i < (parameters as IParameterRows).Count())
			{
				if ((parameters as IParameterRows).GetDirection(i) == 4)
				{
					object obj3 = (parameters as IParameterRows).GetCatalog(i);
					object obj4 = (parameters as IParameterRows).GetSchema(i);
					object obj5 = (parameters as IParameterRows).GetProcedure(i);
					object obj6 = (parameters as IParameterRows).GetName(i);
					int size = (parameters as IParameterRows).GetSize(i);
					int ordinal = (parameters as IParameterRows).GetOrdinal(i);
					object o = SqlMetadataHelper.TypeNameFromCode((parameters as IParameterRows).GetDataType(i));
					(obj as TypedList<ColumnInfo>).Add(SqlMetadataHelper.CreateColumnInfoFull(obj3 as string, obj4 as string, obj5 as string, obj6 as string, size.ToString(), ordinal, o as string, false, true, null, "", "", "", false, null, false));
					(obj2 as TypedList<string>).Add(obj6 as string);
				}
				i++;
			}
			// Null catalog or schema parts fall back to the connection's current values, for the
			// data columns only.
			if (catalog == null)
			{
				catalog = this.Connection.GetCatalogName();
			}
			if (schema == null)
			{
				schema = this.Connection.GetSchemaName();
			}
			int num2 = 0;
			Hashtable hashtable = null;
			// When the first row is a vector item, its key index alone supplies the data column
			// names, sorted, and no other row is examined.
			if (items != null && items.GetCount() > 0 && ((AttributeItem)items.Get(0)).IsVectorItem())
			{
				hashtable = ((AttributeItem)items.Get(0)).GetKeyIndex();
			}
			if (hashtable != null)
			{
				ObjectNameComparer names = new ObjectNameComparer(hashtable);
				names.Sort();
				for (int j = 0; j < names.Count(); j++)
				{
					string text = names.GetAt(j);
					// The next-page key is paging state, not data, so it never becomes a column.
					if (!StringUtil.AreEqual(text, NextPageKey) && !this.ContainsName(obj2 as TypedList<string>, text))
					{
						(obj as TypedList<ColumnInfo>).Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, names.GetAt(j), "2000", num2++, "string", false, true, null, "", "", "", false, null, false));
						(obj2 as TypedList<string>).Add(text);
					}
				}
			}
			else if (items != null)
			{
				// Otherwise every row is scanned, so a column appears if any row has that
				// attribute; a missing page gives no columns from the data.
				object obj3 = items.GetTypedEnumerator();
				try
				{
					while ((obj3 as TypedEnumerator<MelmeTro.MIRORELItem>).MoveNext())
					{
						MelmeTro.MIRORELItem rsbitem = (obj3 as TypedEnumerator<MelmeTro.MIRORELItem>).Current;
						object obj4 = rsbitem.ListAttrs();
						for (int j = 0; j < (obj4 as string[]).Length; j++)
						{
							string text2 = (obj4 as string[])[j];
							// On this branch hashtable is always null, so the count comes from
							// GetAttrCount for the attribute in that row.
							int num3 = (hashtable == null) ? rsbitem.GetAttrCount(text2) : 1;
							// While tracing, each attribute is capped at one column, so repeated
							// values do not add numbered columns.
							if (this.Connection.IsTracing())
							{
								num3 = ((num3 > 0) ? 1 : 0);
							}
							// A multi-valued attribute adds a "name#" column plus one numbered
							// column per value. For example, "tag" with 3 values gives "tag#",
							// "tag#1", "tag#2" and "tag#3". A row where "tag" has one value still
							// adds a plain "tag" column.
							if (num3 > 1)
							{
								string text3 = text2 + "#";
								if (!this.ContainsName(obj2 as TypedList<string>, text3))
								{
									(obj as TypedList<ColumnInfo>).Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, text3, "2000", num2++, "string", false, true, null, "", "", "", false, null, false));
									(obj2 as TypedList<string>).Add(text3);
								}
							}
							for (int k = 0; k < num3; k++)
							{
								string text4;
								if (num3 > 1)
								{
									text4 = text2 + "#" + StringUtil.FromInt(k + 1);
								}
								else
								{
									text4 = text2;
								}
								if (!StringUtil.AreEqual(text4, NextPageKey) && !this.ContainsName(obj2 as TypedList<string>, text4))
								{
									(obj as TypedList<ColumnInfo>).Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, text4, "2000", num2++, "string", false, true, null, "", "", "", false, null, false));
									(obj2 as TypedList<string>).Add(text4);
								}
							}
						}
					}
				}
				finally
				{
					if ((obj3 as TypedEnumerator<MelmeTro.MIRORELItem>) != null)
					{
						((IDisposable)(obj3 as TypedEnumerator<MelmeTro.MIRORELItem>)).Dispose();
					}
				}
			}
			// Column order is the order of addition: parameters first, then data columns.
			return new ColumnInfoCollection((obj as TypedList<ColumnInfo>).ToArrayOf(typeof(ColumnInfo)));
		}

		/// <summary>
		/// Linear scan with StringUtil.AreEqual, so schema building grows quadratically with the
		/// number of columns.
		/// </summary>
		private bool ContainsName(TypedList<string> names, string name)
		{
			object obj = names.GetTypedEnumerator();
			try
			{
				while ((obj as TypedEnumerator<string>).MoveNext())
				{
					if (StringUtil.AreEqual((obj as TypedEnumerator<string>).Current, name))
					{
						return true;
					}
				}
			}
			finally
			{
				if ((TypedEnumerator<string>)obj != null)
				{
					((IDisposable)(obj as TypedEnumerator<string>)).Dispose();
				}
			}
			return false;
		}

		/// <summary>
		/// Name of the row attribute and request property that carries the key for the following
		/// page.
		/// </summary>
		public const string NextPageKey = "rows@next";

		protected internal DataAccessBase QueryFactory;

		protected internal BaseDataStatement PagingOptions;

		protected internal ApiServerConnectionBase Connection;

		protected internal EvdeFen.Sql.SQLQuery Query;

		protected internal QueryParameterCollection Parameters;

		protected internal int PagingMode;

		protected internal object UserState;

		protected internal int CommandTimeout;

		protected internal LookupMode Listener;

		protected internal ObjectHashtable Properties;

		protected internal int CommandType;

		/// <summary>
		/// Running count of rows from earlier pages, used only in log messages.
		/// </summary>
		protected internal int RowsSoFar;

		/// <summary>
		/// Millisecond clock reading, passed along or refreshed around each page request.
		/// </summary>
		protected internal long LastTicks;

		protected internal bool IsComplete;

		protected internal TypedList<MelmeTro.MIRORELItem> CachedRows;

		protected internal TypedList<MelmeTro.MIRORELItem> DataRows;

		protected internal ColumnInfoCollection Schema;

		/// <summary>
		/// These last five fields are set up by ThreadedPagedQuery's constructor.
		/// </summary>
		internal object SyncLock;

		internal int RoundRobinIndex;

		internal int MaxThreads;

		internal Semaphore SlotSemaphore;

		internal Queue<string> PendingPages;
	}

	/// <summary>
	/// Pages are fetched through MaxThreads PageWorker slots used round robin. The caller reads
	/// page CurrentPage from slot CurrentPage % MaxThreads, while WorkerLoop starts each following
	/// request as soon as a response reports a next key.
	/// </summary>
	internal sealed class ThreadedPagedQuery : PagedQueryBase
	{
		public const int StateIdle = 0;

		public const int StateStarted = 1;

		public const int StateCompleted = 2;

		/// <summary>
		/// Index of the page the caller is reading; advanced only by MoveNextPage.
		/// </summary>
		private int CurrentPage;

		/// <summary>
		/// RoundRobinIndex of the last page whose request StartNextPage sent; FetchPage waits until
		/// it reaches CurrentPage.
		/// </summary>
		private int StartedPage;

		/// <summary>
		/// Released once for each queued next-page key; WorkerLoop takes one release per request it
		/// starts.
		/// </summary>
		private Semaphore PageSignal;

		private ConnectionOptions6.WorkerState workerState;

		public ThreadedPagedQuery(DataAccessBase dataAccess, ApiServerConnectionBase connection, BaseDataStatement statement, EvdeFen.Sql.SQLQuery query, QueryParameterCollection parameters, int pagingMode, object userState, int commandTimeout, LookupMode listener, ObjectHashtable properties) :
			base(dataAccess, connection, statement, query, parameters, pagingMode, userState, commandTimeout, listener, properties)
		{
			this.workerState = new ConnectionOptions6.WorkerState();
			this.SyncLock = new object();
			this.SlotSemaphore = null;
			this.workerState.WorkerThread = null;
			this.PageSignal = null;
			int num2;
			this.RoundRobinIndex = (num2 = 0);
			this.CurrentPage = num2;
			// Slot count comes from the "MaxThreads" connection setting, with 5 as the default.
			this.MaxThreads = connection.GetConnectionInt("MaxThreads", 5);
			this.workerState.Workers = new ThreadedPagedQuery.PageWorker[this.MaxThreads];
			this.PendingPages = new Queue<string>();
			// Holds one permit per slot, so at most MaxThreads requests are in flight; a permit is
			// taken when a request starts and released when FetchPage has read its rows.
			this.SlotSemaphore = new Semaphore(this.MaxThreads, this.MaxThreads);
			for (int i = 0; i < this.MaxThreads; i++)
			{
				this.workerState.Workers[i] = new ThreadedPagedQuery.PageWorker(this);
				this.workerState.Workers[i].Index = i;
			}
			this.PageSignal = new Semaphore(0, this.MaxThreads);
			if (this.workerState.WorkerThread == null)
			{
				// A background thread does not keep the process alive. It starts at once and exits
				// only after Reset sets Stopped or an error occurs.
				this.workerState.WorkerThread = new Thread(new ThreadStart(this.WorkerLoop));
				this.workerState.WorkerThread.IsBackground = true;
				this.workerState.WorkerThread.Start();
			}
		}

		/// <summary>
		/// Picks the slot for the current page, starts the request itself only for an idle slot,
		/// then blocks reading that slot's rows. The slot is then marked completed and its permit
		/// released.
		/// </summary>
		protected internal override TypedList<MelmeTro.MIRORELItem> FetchPage()
		{
			int num = this.CurrentPage % this.workerState.Workers.Length;
			ThreadedPagedQuery.PageWorker worker = this.workerState.Workers[num];
			object result;
			lock (worker)
			{
				// A later page waits until the worker loop has started its request.
				while (this.CurrentPage > 0 && this.StartedPage < this.CurrentPage && !this.workerState.Stopped)
					Monitor.Wait(worker, 200);
				if (worker.State == StateIdle)
				{
					// Only the first use of a slot (normally page 0) starts its request here;
					// later pages were already started by StartNextPage.
					this.SlotSemaphore.WaitOne();
					worker.NextKey = null;
					worker.StartTicks = Clock.CurrentMillis();
					object obj = this.QueryFactory.CreateRequestWithContext(this.Query, this.Parameters, this.CommandTimeout, this.PagingMode, this.UserState, this.Properties, this.Listener, worker);
					worker.Reader = new RetryingOperation(this.Connection, obj as CommandBase);
					worker.Reader.ExecuteOnce();
					worker.Source = (CommandBase)obj;
					worker.State = StateStarted;
				}
				else if (worker.State == StateCompleted)
				{
					// A slot already read and not restarted by StartNextPage yields a null page
					// without reading.
					return null;
				}
				try
				{
					worker.Rows = this.GetResultRows(worker.Reader);
					worker.State = StateCompleted;
					result = worker.Rows;
				}
				finally
				{
					this.SlotSemaphore.Release();
				}
				// Logging runs before Rows is cleared because the log messages count Rows.
				this.LogPageResult(worker);
				worker.Rows = null;
			}
			return result as TypedList<MelmeTro.MIRORELItem>;
		}

		/// <summary>
		/// Consumes one queued key. If the response has not queued one yet, or the key is empty, it
		/// returns false at once. The key value itself is only tested, because StartNextPage takes
		/// the key from the worker's NextKey.
		/// </summary>
		public override bool MoveNextPage()
		{
			lock (this.SyncLock)
			{
				if (this.PendingPages.Count <= 0 || StringUtil.IsNullOrEmpty(this.PendingPages.Dequeue()))
				{
					return false;
				}
				this.CurrentPage++;
				this.CachedRows = null;
				return true;
			}
		}

		/// <summary>
		/// Stops the loop, then calls ReadItems on each request still marked started, and finally
		/// removes this query's pool entry by query id.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			this.workerState.Stopped = true;
			for (int i = 0; i < this.workerState.Workers.Length; i++)
			{
				if (this.workerState.Workers[i].State == StateStarted)
				{
					this.workerState.Workers[i].Source.ReadItems();
				}
			}
			PagedQueryCommand.RemovePool(this.Connection, this.Query.GetQueryId());
		}

		/// <summary>
		/// Called for each response element through PageWorker.HandleRequest. It ignores an empty
		/// key, a stopped query, a key this worker already queued, and options alpha and beta,
		/// which only ever read one page.
		/// </summary>
		private void QueueNextPage(ThreadedPagedQuery.PageWorker worker, FeedElement element)
		{
			object obj = element.ResolveValue(NextPageKey, false);
			if (!StringUtil.IsNullOrEmpty(obj as string) && !this.workerState.Stopped)
			{
				if (worker.NextKey != null && string.Equals(worker.NextKey, obj as string))
				{
					return;
				}
				if (CacheOptionFlags.IsOptionAlpha(this.PagingMode) || CacheOptionFlags.IsOptionBeta(this.PagingMode))
				{
					return;
				}
				lock (this.SyncLock)
				{
					worker.NextKey = (obj as string);
					this.PendingPages.Enqueue(obj as string);
				}
				// Signalled after leaving SyncLock, so WorkerLoop can start the request while
				// MoveNextPage is free to dequeue.
				this.PageSignal.Release();
			}
		}

		/// <summary>
		/// Advances RoundRobinIndex to the next slot. With 5 slots and an index of 4, the index
		/// becomes 5 and slot 0 is used. It then blocks until a permit is free and sends the
		/// request with a copied property table. Any failure is logged and rethrown as
		/// MIRORELException.
		/// </summary>
		private void StartNextPage(ThreadedPagedQuery.PageWorker previous)
		{
			try
			{
				ThreadedPagedQuery.PageWorker[] array = this.workerState.Workers;
				lock (array)
				{
					this.RoundRobinIndex++;
					ThreadedPagedQuery.PageWorker worker = this.workerState.Workers[this.RoundRobinIndex % this.workerState.Workers.Length];
					this.SlotSemaphore.WaitOne();
					lock (worker)
					{
						this.LastTicks = Clock.CurrentMillis();
						ObjectHashtable properties = PagedQueryBase.CloneProperties(this.Properties);
						// The key reported by the previous slot's response selects the page this
						// request fetches.
						properties.Put(NextPageKey, previous.NextKey);
						worker.NextKey = null;
						worker.StartTicks = Clock.CurrentMillis();
						object obj4 = this.QueryFactory.CreateRequestWithContext(this.Query, this.Parameters, this.CommandTimeout, this.PagingMode, this.UserState, properties, this.Listener, worker);
						worker.Reader = new RetryingOperation(this.Connection, obj4 as CommandBase);
						worker.Reader.ExecuteOnce();
						worker.Source = (CommandBase)obj4;
						worker.State = StateStarted;
						// Publishing the started index and pulsing the worker releases a FetchPage
						// call waiting for this page.
						this.StartedPage = this.RoundRobinIndex;
						Monitor.PulseAll(worker);
					}
				}
			}
			catch (Exception ex)
			{
				this.LogError(ex);
				throw new MelmeTro.MIRORELException("", MimeCodecException.GetExceptionText(ex));
			}
		}

		private void LogError(Exception error)
		{
			// Errors are logged at level 0.
			this.Connection.LogMessage("Error: " + StringUtil.GetMessage(error), 0);
		}

		/// <summary>
		/// A page with no next key counts as the last page when PagingOptions is set; in that case
		/// the whole query is logged, with this page's rows added inside LogQuery rather than to
		/// RowsSoFar.
		/// </summary>
		private void LogPageResult(ThreadedPagedQuery.PageWorker worker)
		{
			if (StringUtil.IsNullOrEmpty(worker.NextKey) && this.PagingOptions != null)
			{
				ThreadedPagedQuery.LogPage(this.Connection, worker);
				ThreadedPagedQuery.LogQuery(this.Connection, this.Query.GetQuery(), 0, worker, this.RowsSoFar);
				return;
			}
			this.RowsSoFar += worker.Rows.GetCount();
			ThreadedPagedQuery.LogPage(this.Connection, worker);
		}

		/// <summary>
		/// Duration is EndTicks minus StartTicks. EndTicks is set only when the worker sees status
		/// 3.
		/// </summary>
		private static void LogPage(ApiServerConnectionBase connection, ThreadedPagedQuery.PageWorker worker)
		{
			TextBuilder builder = new TextBuilder();
			builder.Append(TraceMessages.FormatMessage("Page successful: {0} results ({1} ms).", new object[] { worker.Rows.GetCount(), worker.EndTicks - worker.StartTicks }));
			if (worker.NextKey != null)
			{
				builder.Append(" ").Append(TraceMessages.FormatMessage("NextPage: [{0}].", new object[] { worker.NextKey }));
			}
			connection.LogMessage(builder.ToString(), 2);
		}

		private static void LogQuery(ApiServerConnectionBase connection, SqlParser parser, int mode, ThreadedPagedQuery.PageWorker worker, int rowsSoFar)
		{
			TextBuilder builder = new TextBuilder();
			builder.Append(TraceMessages.FormatMessage("Executed query: [{0}].", new object[] { parser.GetOriginal() }));
			if (CacheOptionFlags.IsOptionAlpha(mode))
			{
				builder.Append(" ").Append(TraceMessages.FormatMessage("Mode: [Schema Only].", new object[0]));
			}
			// A row count is reported only for queries with a SELECT; other queries log only the
			// duration.
			if (parser.GetSelect() != null)
			{
				builder.Append(" ").Append(TraceMessages.FormatMessage("Success: {0} results ({1} ms).", new object[] { rowsSoFar + worker.Rows.GetCount(), worker.EndTicks - worker.StartTicks }));
			}
			else
			{
				builder.Append(" ").Append(TraceMessages.FormatMessage("Success: ({0} ms).", new object[] { worker.EndTicks - worker.StartTicks }));
			}
			connection.LogMessage(builder.ToString(), 1);
		}

		/// <summary>
		/// Each PageSignal release starts exactly one page. The loop returns only when a 200 ms
		/// wait times out while Stopped is set, and an exception sets Stopped so the loop ends at
		/// the next idle timeout.
		/// </summary>
		private void WorkerLoop()
		{
			for (; ; )
			{
				try
				{
					if (this.PageSignal.WaitOne(200))
					{
						// The slot at the current index is the previous one, whose NextKey is sent
						// before StartNextPage advances the index.
						this.StartNextPage(this.workerState.Workers[this.RoundRobinIndex % this.workerState.Workers.Length]);
					}
					else if (this.workerState.Stopped)
					{
						return;
					}
				}
				catch (Exception ex)
				{
					this.workerState.Stopped = true;
					this.LogError(ex);
				}
			}
		}

		/// <summary>
		/// Per-slot request state. It receives response callbacks as the request context passed to
		/// CreateRequestWithContext and forwards them to the owning query held in owner.Slot.
		/// </summary>
		internal sealed class PageWorker : IResponseWriter, CursorOptions
		{
			void CursorOptions.SetPosition(int status) { this.OnStatusChanged(status); }
			void DateBound.WriteEntry(RequestContext context, FeedElement element) { this.HandleRequest(context, element); }
			public PageWorker(ThreadedPagedQuery query)
			{
				this.owner = new ResourceAddress.AddressScope();
				this.State = 0;
				this.Source = null;
				this.Reader = null;
				this.Rows = new TypedList<MelmeTro.MIRORELItem>();
				this.NextKey = null;
				this.Index = 0;
				this.StartTicks = 0L;
				this.EndTicks = 0L;
				this.owner.Slot = query;
			}

			public void HandleRequest(RequestContext context, FeedElement element)
			{
				this.owner.Slot.QueueNextPage(this, element);
			}

			public void OnStatusChanged(int status)
			{
				// Status 3 marks the end time used for the page duration.
				if (status == 3)
				{
					this.EndTicks = Clock.CurrentMillis();
				}
			}

			public int State;

			/// <summary>
			/// Kept so that Reset can call ReadItems on a request that is still running.
			/// </summary>
			public CommandBase Source;

			public RetryingOperation Reader;

			public TypedList<MelmeTro.MIRORELItem> Rows;

			/// <summary>
			/// Last key this slot queued; cleared whenever the slot starts a new request, so a
			/// repeated key from the same response is queued once.
			/// </summary>
			public string NextKey;

			public int Index;

			public long StartTicks;

			public long EndTicks;

			private ResourceAddress.AddressScope owner;
		}
	}

	/// <summary>
	/// One blocking request per page. nextKey holds the key from the last row of the latest page,
	/// and lastKey holds the key most recently sent, so the same key is never requested twice in a
	/// row.
	/// </summary>
	internal sealed class SequentialPagedQuery : PagedQueryBase
	{
		private string nextKey;

		private string lastKey;

		public SequentialPagedQuery(DataAccessBase dataAccess, ApiServerConnectionBase connection, BaseDataStatement statement, EvdeFen.Sql.SQLQuery query, QueryParameterCollection parameters, int pagingMode, object userState, int commandTimeout, LookupMode listener, ObjectHashtable properties) : base(dataAccess, connection, statement, query, parameters, pagingMode, userState, commandTimeout, listener, properties)
		{
		}

		protected internal override TypedList<MelmeTro.MIRORELItem> FetchPage()
		{
			object obj;
			if (this.CachedRows != null)
			{
				obj = this.CachedRows;
			}
			else
			{
				object obj2;
				// A key is added only when it differs from the one last sent. Otherwise the
				// original Properties are used, as for the first page.
				if (!StringUtil.IsNullOrEmpty(this.nextKey) && !StringUtil.AreEqual(this.nextKey, this.lastKey))
				{
					obj2 = PagedQueryBase.CloneProperties(this.Properties);
					(obj2 as ObjectHashtable).Put(NextPageKey, this.nextKey);
					this.lastKey = this.nextKey;
				}
				else
				{
					obj2 = this.Properties;
				}
				if (this.LastTicks == 0L)
				{
					this.LastTicks = Clock.CurrentMillis();
				}
				// Cleared before the request so that an empty page, or a last row without a key,
				// ends paging.
				this.nextKey = null;
				object obj3 = this.QueryFactory.CreateRequest(this.Query, this.Parameters, this.CommandTimeout, this.PagingMode, this.UserState, obj2 as ObjectHashtable, this.Listener);
				PagedQueryBase.ThrowIfErrors((CommandBase)obj3);
				this.CachedRows = ((CommandBase)obj3).ReadItems();
				if (this.CachedRows.GetCount() > 0)
				{
					// Only the last row of the page is checked for the continuation key.
					object obj4 = this.CachedRows.Get(this.CachedRows.GetCount() - 1);
					this.nextKey = this.ReadNextKey((MelmeTro.MIRORELItem)obj4);
				}
				this.LogResult(this.nextKey, this.CachedRows.GetCount());
				// Updated after logging, so the next LogResult receives the time this page
				// finished.
				this.LastTicks = Clock.CurrentMillis();
				obj = this.CachedRows;
			}
			return obj as TypedList<MelmeTro.MIRORELItem>;
		}

		public override bool MoveNextPage()
		{
			bool result;
			// Options alpha and beta only read one page.
			if (CacheOptionFlags.IsOptionAlpha(this.PagingMode) || CacheOptionFlags.IsOptionBeta(this.PagingMode))
			{
				result = false;
			}
			else if (!StringUtil.IsNullOrEmpty(this.nextKey) && !StringUtil.AreEqual(this.nextKey, this.lastKey))
			{
				this.CachedRows = null;
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		private string ReadNextKey(MelmeTro.MIRORELItem item)
		{
			object obj = item.GetAttr(NextPageKey);
			object result;
			// An empty attribute gives null, which MoveNextPage treats as no further page.
			if (StringUtil.IsNullOrEmpty(obj as string) || (this.nextKey != null && string.Equals(obj as string, this.nextKey)))
			{
				result = null;
			}
			else
			{
				result = (obj as string);
			}
			return result as string;
		}

		private void LogResult(string key, int rowCount)
		{
			// Same last-page rule as in ThreadedPagedQuery: a page without a key and with
			// PagingOptions set logs the whole query. Here the total row count is RowsSoFar plus
			// this page's rows.
			if (StringUtil.IsNullOrEmpty(key) && this.PagingOptions != null)
			{
				ParameterBinder.LogPageResult(this.Connection, key, (long)rowCount, this.LastTicks);
				ParameterBinder.LogQueryResult(this.Connection, this.Query.GetQuery(), 0, (long)(this.RowsSoFar + rowCount), this.PagingOptions.LastExecutionTicks);
				return;
			}
			this.RowsSoFar += rowCount;
			ParameterBinder.LogPageResult(this.Connection, key, (long)rowCount, this.LastTicks);
		}
	}

	/// <summary>
	/// Chains one reader per query, created by CreateIterator, and presents them as a single
	/// reader.
	/// </summary>
	internal sealed class QueryChain : IItemReader
	{
		public QueryChain(DataAccessBase dataAccess, EvdeFen.Sql.SQLQuery[] queries, QueryParameterCollection parameters, int rowCount, int behavior, string tableName, ObjectHashtable properties)
		{
			this.queryIndex = 0;
			this.pending.tableName = tableName;
			this.pending.queries = queries;
			this.dataAccess = dataAccess;
			this.pending.rowCount = rowCount;
			this.behavior = behavior;
			this.properties = properties;
			this.parameters = parameters;
			// The first query's reader is created immediately, so queries must hold at least one
			// element.
			this.pending.source = (this.dataAccess.CreateIterator(this.pending.queries[this.queryIndex], this.parameters, this.pending.rowCount, this.behavior, this.pending.tableName, this.properties) as IItemReader);
		}

		/// <summary>
		/// Skips null or empty pages by advancing through pages and queries, and returns the last
		/// result, which may still be empty or null when everything is exhausted.
		/// </summary>
		public TypedList<MelmeTro.MIRORELItem> GetRows()
		{
			object obj = this.pending.source.GetRows();
			while ((!(obj is TypedList<MelmeTro.MIRORELItem>) || (obj as TypedList<MelmeTro.MIRORELItem>).GetCount() == 0) && this.MoveNextPage())
			{
				obj = this.pending.source.GetRows();
			}
			return obj as TypedList<MelmeTro.MIRORELItem>;
		}

		public TypedList<MelmeTro.MIRORELItem> GetDataRows()
		{
			return this.pending.source.GetDataRows();
		}

		public ColumnInfoCollection GetSchema2()
		{
			return this.pending.source.GetSchema2();
		}

		/// <summary>
		/// Tries the current reader first. When it has no more pages, it resets that reader and
		/// creates the next query's reader, returning true before that reader has fetched anything.
		/// </summary>
		public bool MoveNextPage()
		{
			if (this.pending.source.MoveNextPage())
			{
				return true;
			}
			if (this.queryIndex + 1 >= this.pending.queries.Length)
			{
				return false;
			}
			this.pending.source.Reset();
			this.queryIndex++;
			object obj = this.pending.queries[this.queryIndex];
			this.pending.source = (this.dataAccess.CreateIterator(obj as EvdeFen.Sql.SQLQuery, this.parameters, this.pending.rowCount, this.behavior, this.pending.tableName, this.properties) as IItemReader);
			return true;
		}

		/// <summary>
		/// Resets only the current reader; readers of earlier queries were reset when the chain
		/// moved past them.
		/// </summary>
		public void Reset()
		{
			this.pending.source.Reset();
		}

		private int queryIndex;

		private DataAccessBase dataAccess;

		private QueryParameterCollection parameters;

		private int behavior;

		private ObjectHashtable properties;

		private CacheExpiryTimer.PendingQuery pending = new CacheExpiryTimer.PendingQuery();
	}
}
