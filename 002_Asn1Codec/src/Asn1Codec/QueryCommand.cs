/*
 * Runs select requests through the engine in two ways. QueryCommand executes at once and collects
 * items through a response callback. PagedQueryCommand throttles requests before running: it uses
 * a static semaphore per connection-and-query key and a static slot pool per connection, both
 * sized by MaxThreads. It builds an OperationIterator in Execute, and its ReadItems drains that
 * iterator and then gives back the slot and the permit. So every paged Execute must be paired with
 * one ReadItems. SlotPool hands out the lowest free index under a shared monitor.
 * ObjectNameComparer orders names by positions stored in a hashtable.
 */
using MelmeTro;
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Threading;
using EvdeFen.Sql;

namespace Asn1Codec {
	/// <summary>
	/// Engine specific implementation of the select workflow.
	/// </summary>
	internal sealed class QueryCommand : CommandBase {

		#region Constructors

		public QueryCommand(MelmeTro.MIRORELEngine engine, Asn1Codec.ApiServerConnectionBase conn, Asn1Codec.BaseDataStatement statement, SqlFunctions.DbProvider qi,
		SQLQuery query, QueryParameterCollection parameters, int behavior, object objId, int method,
		LookupMode lookupMode, ObjectHashtable reqOptions, Asn1Codec.DataAccessBase dataAccess) 
			: base(engine, conn, statement, qi, query, parameters, behavior, objId, method,
				lookupMode, reqOptions, dataAccess) {
		}

		#endregion

		#region Methods

		public override void Execute() {
			// The lookup runs first so that the later branch can choose between a registered
			// operation and schema resolution.
			this.LoadOperation();
			ISqlCloneable query = this.query == null ? null : this.query.GetQuery();
			// Options default to an empty table because BindQuery writes the HTTP method into
			// them.
			this.requestOptions = this.requestOptions == null ? new ObjectHashtable() : this.requestOptions;
			// A new callback on each run drops items from any earlier Execute. ReadItems reads
			// from this same engine.M.
			this.engine.M = new ResponseCallback();
			this.BindQuery(this.query, this.queryParameters, query as SqlParser,
					this.behavior, this.requestOptions, this.httpMethod, this.engine.M);

			// A registered operation takes priority: the engine runs it and no schema lookup
			// follows.
			if (this.operation != null) {
				this.engine.Call(this.operation);
				return;
			}
			
			// Takes the schema path from the connection and derives two names from objectName with
			// the StringUtil helpers. schemaName drives the lookups, and tableOnly is used only in
			// the error text.
			string tableName = this.connection.ResolveFilePath(this.connection.GetSchemaPath(), false);
			string schemaName = StringUtil.F(this.engine.GetContext(), (string)this.objectName);
			string tableOnly = StringUtil.rF(this.engine.GetContext(), (string)this.objectName);

			// When the single-argument P check passes on the value built from the path and the
			// name, that value is run as a statement and the table path below is skipped.
			string schema = StringUtil.P(tableName, schemaName);
			if (StringUtil.P(schema)) {
				defStatement(schema);
				return;
			}

			// Otherwise the resolver maps schemaName. A result that passes the aR check is
			// reported instead of being run.
			string fullTableName = this.resolver.P(schemaName);
			if (StringUtil.aR(fullTableName)) {
				string temp = tableOnly;
				string schemaSetting = this.connection.GetSchemaSetting();
				if (schemaSetting != null && schemaSetting.Length > 0) {
					temp = schemaSetting + "." + tableOnly;
				}
				// With a schema setting of "dbo" and tableOnly "Orders", the message reads Invalid
				// object name 'dbo.Orders'. Without a setting it names just 'Orders'. Execute then
				// returns without throwing and nothing is run.
				this.connection.LogMessage(TraceMessages.FormatMessage("Invalid object name '{0}'.", new object[] { temp }), 2);
			} else {
				this.loadReq(fullTableName, schemaName, tableName);
			}
		}

		public override TypedList<MelmeTro.MIRORELItem> ReadItems() {
			// Returns the items gathered by the callback that Execute installed. A missing
			// callback or a null list yields a new empty list, so callers never receive null.
			TypedList<MelmeTro.MIRORELItem> listItems = this.engine.M == null ? null : this.engine.M.GetItems();
			if (listItems != null) {
				return listItems;
			} else {
				return new TypedList<MelmeTro.MIRORELItem>();
			}
		}

		/// <summary>
		/// Runs the text that passed the schema check through the operation context.
		/// </summary>
		private void defStatement(string defStatement) {
			MelmeTro.MIRORELContext context = this.engine.GetContext();
			((OperationContext)context).Call(defStatement);
		}

		private void loadReq(string fullTableName, string schemaName, string tableName) {
			// Writes the output settings on the request source first, then parses a script
			// document from the table path, schema name and resolved name and executes it against
			// that source.
			OperationContext s = (OperationContext)this.engine.GetContext();
			RequestContext hS = s.GetSource();
			ScriptDocument soi = new ScriptDocument((string)null);
			hS.GetOutputSettings().ctc = true;
			hS.GetOutputSettings().Q = this.connection.GetLocation();
			soi.Parse(tableName, schemaName, fullTableName, null, null);
			soi.ExecMIROREL(hS);
		}

		internal static string GetContentType<T0>(T0 request, short seed, short key) where T0
		: System.Net.WebRequest {
			return request.ContentType;
		}

		#endregion
	}

	/// <summary>
	/// Engine specific implementation of the execute workflow.
	/// </summary>
	internal sealed class PagedQueryCommand : CommandBase {
		#region Constructors

		/// <summary>
		/// Adds the response writer for the iterator and derives queryId from the query. A null
		/// query gives an empty id, so all such commands on one connection share one semaphore.
		/// </summary>
		public PagedQueryCommand(MelmeTro.MIRORELEngine engine, Asn1Codec.ApiServerConnectionBase conn, Asn1Codec.BaseDataStatement statement, SqlFunctions.DbProvider qi,
		SQLQuery query, QueryParameterCollection parameters, int behavior, object objId, int method,
		LookupMode lookupMode, ObjectHashtable reqOptions, IResponseWriter metaLoader, Asn1Codec.DataAccessBase dataAccess)
			: base(engine, conn, statement, qi, query, parameters, behavior, objId, method,
				lookupMode, reqOptions, dataAccess) {			
			this._metaLoader = metaLoader;

			if (query != null) {
				this.queryId = query.GetQueryId();
			}
			else {
				this.queryId = "";
			}
		}

		#endregion
		#region MetaData Cache & Paging
		/// <summary>
		/// Both tables are created once and shared by every PagedQueryCommand. Each access in the
		/// locking methods takes a monitor on the table object itself.
		/// </summary>
		static PagedQueryCommand() {
			_mirorelConnectionIterators = new TypedHashtable<string, SlotPool>();
			_rsblocks = new TypedHashtable<string, System.Threading.Semaphore>();
		}

		// time to wait for the semaphore, in milliseconds
		private const int LockTimeout = 120000;
		// synchonization object across all instances of the connection
		private static TypedHashtable<string, SlotPool> _mirorelConnectionIterators;
		// semaphore for SYNC across all instances of the connection
		private static TypedHashtable<string, System.Threading.Semaphore> _rsblocks;

		/// <summary>
		/// Passed to each iterator; when it is also a CursorOptions, it becomes the iterator's
		/// state listener.
		/// </summary>
		private IResponseWriter _metaLoader;
		/// <summary>
		/// Built by Execute and drained by ReadItems. It stays null when the object name cannot be
		/// resolved.
		/// </summary>
		private OperationIterator _wp;

		// static method to destroy any shared objects with the text <connection>:<queryid>
		public static void ReleaseAllSlots(EvdeFen.Sql.IDataConnection conn) {
			// grab the semaphore and destroy it.
			string connectionString = conn.GetConnectionProperty("_userconnection");
			// The '_userconnection' value scopes all shared entries. Semaphores whose keys pass
			// the HasPrefix check against the connection string plus ":" are removed from the
			// table.
			object blocksLock = _rsblocks;
			ItemForwarder.EnterLock<object>(blocksLock, 'ɬ', 516);
			try {
				ArrayListEnumerator s = _rsblocks.GetKeyList();
				while (s.HasNext()) {
					string connSchema = s.Next() as string;
					if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(connSchema, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(connectionString, ":", 214, 'ï'), 513, 553)) {
						_rsblocks.RemoveAndReturn(connSchema);
					}
				}
			}
			finally {
				MelmeTro.ApiOps.Delete.ExitMonitor<object>(blocksLock, 795, 787);
			}

			object iteratorsLock = _mirorelConnectionIterators;
			ItemForwarder.EnterLock<object>(iteratorsLock, 'Ȭ', 580);
			try {
				if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(_mirorelConnectionIterators, connectionString, 796, 803)) {
					// The pool stays in the table and only its slots are cleared. ReleaseAll does
					// not pulse, so waiting Acquire calls find a free slot at their next 20 ms
					// wake-up.
					object orIterator = _mirorelConnectionIterators.Get2(connectionString);
					((SlotPool)orIterator).ReleaseAll();
				}
			}
			finally {
				System.Threading.Monitor.Exit(iteratorsLock);
			}
		}

		// static method to destroy any shared objects with the text <connection>:<queryid>
		public static void RemovePool(EvdeFen.Sql.IDataConnection conn, string queryId) {
			// grab the semaphore and destroy it.
			string connectionString = conn.GetConnectionProperty("_userconnection");
			// Only the semaphore for this connection and query id is dropped, but the slot pool
			// cleared below is shared by every query on the connection.
			object blocksLock = _rsblocks;
			ItemForwarder.EnterLock<object>(blocksLock, 'ȍ', 613);
			try {
				if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(_rsblocks, MessageFormatter.y<string, string, string>(connectionString, ":", queryId, 'Ĵ', 280), 703, 640)) {
					_rsblocks.RemoveAndReturn(MessageFormatter.y<string, string, string>(connectionString, ":", queryId, 'ɸ', 596));
				}
			}
			finally {
				MelmeTro.ApiOps.Delete.ExitMonitor<object>(blocksLock, 530, 538);
			}
			

			object iteratorsLock = _mirorelConnectionIterators;
			ItemForwarder.EnterLock<object>(iteratorsLock, 'ɯ', 519);
			try {
				if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(_mirorelConnectionIterators, connectionString, 22, 41)) {
					object orIterator = _mirorelConnectionIterators.Get2(connectionString);
					(orIterator as SlotPool).ReleaseAll();
				}
			}
			finally {
				System.Threading.Monitor.Exit(iteratorsLock);
			}
		}

		// shared connection object to manage a semaphore against the underlying API when
		// MaxThreads is set.
		private static int GetLock(EvdeFen.Sql.IDataConnection conn, string queryId, ObjectHashtable requestOptions) {
			// Takes both limits for one paged request: a semaphore keyed by connection and query
			// id, and a slot pool keyed by connection alone. Each is sized by MaxThreads and
			// created on first use.
			int iteratorKey = 0;
			object semaphore = null;
			string connectionString = conn.GetConnectionProperty("_userconnection");
			// Without a '_userconnection' value the shared tables cannot be keyed, so the call
			// fails at once.
			if (StringUtil.aR(connectionString)) {
				throw new MelmeTro.MIRORELException("mirorel:pageresult:acquire page", "Unknown connection.  Shouldn't happen!");
			}

			object blocksLock = _rsblocks;
			ItemForwarder.EnterLock<object>(blocksLock, 'Ǌ', 418);
			try {
				if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(_rsblocks, MessageFormatter.y<string, string, string>(connectionString, ":", queryId, 'Ǝ', 418), 66, 125)) {
					semaphore = _rsblocks.Get2(MessageFormatter.y<string, string, string>(connectionString, ":", queryId, 'º', 150));
				} else {
					// The semaphore starts with every permit free. For example, MaxThreads 3 lets
					// three requests for the same query proceed while a fourth waits.
					int maxLocks = GetMaxThreads(conn);
					semaphore = new System.Threading.Semaphore(maxLocks, maxLocks);
					_rsblocks.Put(MessageFormatter.y<string, string, string>(connectionString, ":", queryId, 'ͼ', 848), (System.Threading.Semaphore)semaphore);
				}
			}
			finally {
				MelmeTro.ApiOps.Delete.ExitMonitor<object>(blocksLock, 69, 77);
			}

			object orIterator = null;
			object iteratorsLock = _mirorelConnectionIterators;
			ItemForwarder.EnterLock<object>(iteratorsLock, 'Ń', 299);
			try {
				if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(_mirorelConnectionIterators, connectionString, 205, 242)) {
					orIterator = _mirorelConnectionIterators.Get2(connectionString);
				} else {
					int maxLocks = GetMaxThreads(conn);
					// The pool is sized by the same count, so slot numbers run from 0 to
					// MaxThreads minus 1.
					orIterator = new SlotPool(maxLocks);
					_mirorelConnectionIterators.Put(connectionString, (SlotPool)orIterator);
				}
			}
			finally {
				MelmeTro.ApiOps.Delete.ExitMonitor<object>(iteratorsLock, 1015, 1023);
			}
			// Acquire waits outside the shared table lock, so other connections go on.
			iteratorKey = ((SlotPool)orIterator).Acquire();
			// The slot number reaches the request as the 'iterator@key' option; for example, the
			// first caller on an idle pool gets "0".
			requestOptions.Put("iterator@key", iteratorKey.ToString());

			// The slot is taken before waiting on the semaphore; on timeout or failure it is
			// given back before throwing.
			try {
				// Waits at most LockTimeout, which is two minutes. Any exception raised here,
				// including the timeout one, is caught below and rethrown with the "semaphore
				// acquire failed." message.
				if (!((System.Threading.Semaphore)semaphore).WaitOne(LockTimeout)) {
					throw new MelmeTro.MIRORELException("mirorel:iterator", "Timeout.");
				}
			}
			catch (System.Exception) {
				((SlotPool)orIterator).Release(iteratorKey);
				throw new MelmeTro.MIRORELException("mirorel:iterator", "semaphore acquire failed.");
			}
			// The caller must pass this key to ReleaseLock exactly once, which
			// PagedQueryCommand.ReadItems does in its finally block.
			return iteratorKey;
		}

		// releases the semaphore
		private static void ReleaseLock(EvdeFen.Sql.IDataConnection conn, string queryId, int iteratorKey) {
			// The slot is freed before one permit goes back to the semaphore. Entries already
			// removed by RemovePool or ReleaseAllSlots are skipped, so a removed semaphore gets no
			// permit back.
			object semaphore = null;
			string connectionString = conn.GetConnectionProperty("_userconnection");
			if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(_rsblocks, MessageFormatter.y<string, string, string>(connectionString, ":", queryId, '\u0320', 780), 188, 131)) {
				semaphore = _rsblocks.Get2(MessageFormatter.y<string, string, string>(connectionString, ":", queryId, '\u030d', 801));
			}

			if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(_mirorelConnectionIterators, connectionString, 854, 873)) {
				object orIterator = _mirorelConnectionIterators.Get2(connectionString);
				((SlotPool)orIterator).Release(iteratorKey);
			}

			if (semaphore is System.Threading.Semaphore) {
				((System.Threading.Semaphore)semaphore).Release(1);
			}
		}

		// determines max number of threads allowed to be using a paginated connected.
		private static int GetMaxThreads(EvdeFen.Sql.IDataConnection conn) {
			// 5 is the starting value, the fallback handed to rW and the value used when rW
			// throws. The result sizes both the semaphore and the slot pool.
			int maxThreadsCon = 5;
			string rawMaxThreads = conn.GetConnectionProperty("MaxThreads");
			try {
				maxThreadsCon = StringUtil.rW(rawMaxThreads, 5);
			} catch (MelmeTro.MIRORELException) {
				maxThreadsCon = 5;
			}

			return maxThreadsCon;
		}

		#endregion

		#region Public Methods

		public override void Execute() {
			// The lock is taken before the operation is loaded; ReadItems releases it, so every
			// Execute must be followed by ReadItems.
			this.requestOptions = this.requestOptions == null ? new ObjectHashtable() : this.requestOptions;
			// GetLock may block for up to two minutes and throws on failure. In that case nothing
			// below runs and no slot or permit stays taken.
			this.slotIndex = PagedQueryCommand.GetLock(this.connection, this.queryId, this.requestOptions);

			this.LoadOperation();
			ISqlCloneable query = this.query == null ? null : this.query.GetQuery();
			this.BindQuery(this.query, this.queryParameters, query as SqlParser, 
					this.behavior, this.requestOptions, this.httpMethod, null);

			// A registered operation is wrapped in an iterator directly.
			if (this.operation != null) {
				this._wp = this.createOperation((object)this.operation,
					this.requestOptions, this._metaLoader);
			} 
			else {
				string obj = (string)this.objectName;
				// With lookupMode 0, or when the P check passes on the name, the name itself goes
				// to the iterator without schema resolution.
				if ((int)this.lookupMode == 0 || StringUtil.P(obj)) {
					this._wp = this.createOperation(obj, this.requestOptions, 
						this._metaLoader);
				} else {
					string tableName = this.connection.ResolveFilePath(this.connection.GetSchemaPath(), false);
					string schemaName = StringUtil.F(this.engine.GetContext(), obj);
					string tableOnly = StringUtil.rF(this.engine.GetContext(), obj);

					string schema = StringUtil.P(tableName, schemaName);
					// A value that passes the schema check is opened as a script and iterated.
					if (StringUtil.P(schema)) {
						this._wp = this.prepareScript(schema, this.requestOptions);
					}
					else {
						string fullTableName = this.resolver.P(schemaName);
						if (StringUtil.aR(fullTableName)) {
							string temp = tableOnly;
							string schemaSetting = this.connection.GetSchemaSetting();
							if (schemaSetting != null && schemaSetting.Length > 0) {
								temp = schemaSetting + "." + tableOnly;
							}
							// Execute returns here with _wp unset. The slot and permit stay held
							// until ReadItems releases them.
							this.connection.LogMessage(TraceMessages.FormatMessage("Invalid object name '{0}'.", new object[] { temp }), 2);
							return;
						}
						else {
							// Parses the resolved table into a script document and iterates it
							// rather than executing it at once.
							this._wp = this.createTableIterator(fullTableName, schemaName, tableName,
								this.requestOptions, this._metaLoader);
						}
					}
				}
			}

			// The same settings apply to whichever iterator was built. Writers that are also
			// CursorOptions receive the iterator's state changes.
			if (this._wp != null) {
				this._wp.SetOverflowPolicy(1);
				this._wp.SetTimeoutSeconds(-1);
				if (this._metaLoader is CursorOptions) {
					this._wp.SetStateListener((CursorOptions)this._metaLoader);
				}
			}
		}

		public override TypedList<MelmeTro.MIRORELItem> ReadItems() {
			try {
				// A command without an iterator returns an empty list, and the finally block still
				// gives back its slot and permit.
				object listItems = new TypedList<MelmeTro.MIRORELItem>();
				if (this._wp == null) {
					return listItems as TypedList<MelmeTro.MIRORELItem>;
				}

				// Waits for each item without a time limit and stops once the iterator reports
				// finished or a wait returns false. Items keep their arrival order.
				while (!this._wp.IsFinished() && this._wp.TryWaitForItem(-1)) {
					((TypedList<MelmeTro.MIRORELItem>)listItems).Add(this._wp.TakeItem());
				}

				return listItems as TypedList<MelmeTro.MIRORELItem>;
			}
			finally {
				// Runs on every exit, including exceptions from the iterator, so the slot and
				// permit go back even when reading fails.
				PagedQueryCommand.ReleaseLock(this.connection, this.queryId, this.slotIndex);
			}
		}

		/// <summary>
		/// Opens the script text and wraps it in an iterator without a response writer, unlike the
		/// other two factory methods.
		/// </summary>
		private OperationIterator prepareScript(string queryOp, ObjectHashtable reqOptions) {
			object e = (OperationContext)this.engine.GetContext();
			object hS = ((OperationContext)e).GetSource();
			object soi = new ScriptDocument(queryOp);
			((RequestContext)hS).GetOutputSettings().ctc = true;
			((RequestContext)hS).GetOutputSettings().Q = this.connection.GetLocation();
			((ScriptDocument)soi).OpenScript();
			return OperationIterator.Create((OperationContext)e, (ScriptDocument)soi, null, reqOptions, null, true);
		}

		/// <summary>
		/// op may be an operation or a plain name string, since both branches of Execute pass
		/// through here.
		/// </summary>
		private OperationIterator createOperation(object op, ObjectHashtable reqOptions, IResponseWriter metaLoader) {
			MelmeTro.MIRORELContext s = (OperationContext)this.engine.GetContext();
			return OperationIterator.Create((OperationContext)s, op, null, reqOptions, metaLoader, true);
		}

		/// <summary>
		/// Uses the same document setup as QueryCommand.loadReq, but returns the parsed document as
		/// an iterator instead of executing it.
		/// </summary>
		private OperationIterator createTableIterator(string fullTableName, string schemaName, string tableName, ObjectHashtable reqOptions, IResponseWriter metaLoader) {
			object e = (OperationContext)this.engine.GetContext();
			object hS = ((OperationContext)e).GetSource();
			object soi = new ScriptDocument((string)null);
			((RequestContext)hS).GetOutputSettings().ctc = true;
			((RequestContext)hS).GetOutputSettings().Q = this.connection.GetLocation();
			((ScriptDocument)soi).Parse(tableName, schemaName, fullTableName, null, null);
			return OperationIterator.Create((OperationContext)e, (ScriptDocument)soi, null, reqOptions, metaLoader, true);
		}

		#endregion
	}

	/// <summary>
	/// Custom SpinLock-like class used to retrieve and release key indexes.
	/// </summary>
	internal sealed class SlotPool {
		
		#region Constructors

		/// <summary>
		/// The length fixes the number of slots, and all start free. With length 0 no slot is ever
		/// free, so Acquire keeps waiting.
		/// </summary>
		public SlotPool(int length) {
			this._lockSignal = new bool[length];
		}

		#endregion

		#region Methods
		

		// on acquire, locks the row, and returns the row index
		public int Acquire() {
			// Holds the shared monitor while checking. Monitor.Wait gives the monitor up for 20 ms
			// or until a Release pulses, then checks again. With slots 0 and 1 taken and 2 free,
			// the method returns 2.
			int iteratorKey = -1;
			lock (_syncObj) {
				while (!this.HasFreeSlot()) {
					if (iteratorKey < 0) {
						System.Threading.Monitor.Wait(_syncObj, 20);
					}
				}

				iteratorKey = this.FindFreeSlot();
				this._lockSignal[iteratorKey] = true;
			}
			return iteratorKey;
		}

		public void Release(int key) {
			lock(_syncObj) {
				// The key is reduced modulo the length; for example, key 7 in a pool of 5 frees
				// slot 2. Pulse then wakes one waiting thread.
				int i = key % this._lockSignal.Length;
				this._lockSignal[i] = false;
				System.Threading.Monitor.Pulse(_syncObj); // notify a waiting thread
			}
		}

		// releases all items in the cacher
		public void ReleaseAll() {
			// Marks every slot free without pulsing, so waiters see the change at their next timed
			// wake-up.
			lock(_syncObj) {
				for (int i = 0; i < this._lockSignal.Length; i++) {
					this._lockSignal[i] = false;
				}
			}
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Returns -1 when no slot is free. Acquire calls it only after HasFreeSlot succeeded under
		/// the same monitor.
		/// </summary>
		private int FindFreeSlot() {
			int iIndex = -1;
			for (int i = 0; i < _lockSignal.Length; i++) {
				if (!_lockSignal[i]) {
					iIndex = i;
					break;
				}
			}

			return iIndex;
		}

		// checks if at least one lock is free
		private bool HasFreeSlot() {
			for (int i = 0; i < _lockSignal.Length; i++) {
				if (!_lockSignal[i]) {
					return true;
				}
			}
			return false;
		}

		#endregion

		#region Private Fields

		// Each thread that accesses a REST API locks their _syncObj, finds the first available
		// lock, checks it out, and releases the lock on the class.
		private static object _syncObj = new object();
		/// <summary>
		/// true marks a slot as checked out. The monitor guarding this array is static, so all
		/// pools share it, and a Pulse from one pool may wake a waiter of another.
		/// </summary>
		private bool[] _lockSignal = null;

		#endregion
	}

	/// <summary>
	/// Orders object names by position values kept in a hashtable, and hands the names to the base
	/// collection.
	/// </summary>
	internal sealed class ObjectNameComparer : Asn1Codec.LookupCollection<string> {
		private BlockMacComputer.LookupTable lookupTable;

		/// <summary>
		/// The names are the keys of the table, which gives each its position.
		/// </summary>
		public ObjectNameComparer(System.Collections.Hashtable positions) : base(NamesOf(positions)) {
			this.lookupTable = new BlockMacComputer.LookupTable();
			this.lookupTable.Entries = positions;
		}

		private static string[] NamesOf(System.Collections.Hashtable positions) {
			// The names follow the hashtable's key enumeration order, which Hashtable leaves
			// unspecified.
			string[] names = new string[positions.Count];
			positions.Keys.CopyTo(names, 0);
			return names;
		}

		/// <summary>
		/// Orders two object names by the positions stored for them in the lookup table.
		/// </summary>
		/// <param name="left">A string</param>
		/// <param name="right">A string</param>
		/// <returns>1, -1 or 0</returns>
		public override int Compare(string left, string right) {
			// Each name must map to a boxed int in the table for the cast to succeed. For example,
			// positions 2 and 5 give -1, and equal positions give 0.
			int leftPosition = (int)MelmeTro.DbOps.EndTransaction.GetHashtableValue<object, System.Collections.Hashtable>(this.lookupTable.Entries, left, 332, 257);
			int rightPosition = (int)MelmeTro.DbOps.EndTransaction.GetHashtableValue<object, System.Collections.Hashtable>(this.lookupTable.Entries, right, 366, 291);
			if (leftPosition > rightPosition) {
				return 1;
			} else if (leftPosition < rightPosition) {
				return -1;
			}
			return 0;
		}

		/// <summary>
		/// Returns no key.
		/// </summary>
		protected internal override string GetKey(string value) {
			return null;
		}
	}
}
