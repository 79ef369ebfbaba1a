/*
 * Streams query results through an Asn1Codec.OperationIterator while capping concurrent requests.
 * AcquireSlot takes a slot from a ConcurrencySlots kept per user connection, then a permit from a
 * Semaphore keyed by user connection and query id; both are sized by the MaxThreads property when
 * first created. Prepare holds both while it builds the iterator from a cached definition, the
 * target as given, a script file, or provider script text. GetRows drains the iterator and gives
 * both back in its finally. ResetConnection and ReleaseQuery drop semaphores and free every slot
 * of a connection.
 */
using EvdeFen.Sql;
using System;
using System.Threading;

namespace SqlFunctions {
	sealed class PagedQueryRequest : QueryRequestBase {
		/// <summary>
		/// Writer passed to the iterator; when it is also a CursorOptions it becomes the iterator's
		/// state listener.
		/// </summary>
		private Asn1Codec.IResponseWriter schemaApplier;

		private Asn1Codec.OperationIterator iterator;

		private string queryId;

		/// <summary>
		/// Slot index from AcquireSlot, handed back to ReleaseSlot by GetRows.
		/// </summary>
		private int slotKey;

		public PagedQueryRequest(ServiceManager context, CacheDataConnection connection, StatementBase statement, DbProvider provider, SQLQuery query, QueryParameterCollection parameters, int behavior, object target, int pageNumber, ExecuteMode options, ExtraInfoMap headers, Asn1Codec.IResponseWriter schemaApplier, DataAccessBase dataAccess) : base(context, connection, statement, provider, query, parameters, behavior, target, pageNumber, options, headers, dataAccess) {
			this.schemaApplier = schemaApplier;
			bool hasQuery = query != null;
			if (hasQuery) {
				this.queryId = query.GetQueryId();
			} else {
				// Without a query the id is empty, so the semaphore key is just the user
				// connection followed by a colon.
				this.queryId = "";
			}
		}

		public override void Prepare() {
			// The slot is taken before the definition is loaded and is released only in GetRows. A
			// Prepare failure, or an early return after this point, keeps the slot held until
			// GetRows or a reset.
			bool noHeaders = base.headers == null;
			if (noHeaders) {
				// The headers are created before AcquireSlot because it writes the slot index into
				// them.
				base.headers = new ExtraInfoMap();
			}
			this.slotKey = PagedQueryRequest.AcquireSlot(base.connection, this.queryId, base.headers);
			this.LoadDefinition();
			SqlParser parser = (base.query == null) ? null : base.query.GetQuery();
			this.PrepareRequest(base.query, base.parameters, parser, base.behaviorFlags, base.headers, base.pageNumber, null);
			bool hasDefinition = base.cachedDefinition != null;
			if (hasDefinition) {
				this.iterator = this.CreateIterator(base.cachedDefinition, base.headers, this.schemaApplier);
			} else {
				string targetName = (string)base.target;
				// Names are resolved only with non-default options and a target that is not an
				// existing file; otherwise the target string goes to the iterator as given.
				bool resolve = base.options != default(ExecuteMode) && !Utilities.FileExists(targetName);
				if (!resolve) {
					this.iterator = this.CreateIterator(targetName, base.headers, this.schemaApplier);
				} else {
					string location = base.connection.ResolveFilePath(base.connection.GetSchemaLocation(), false);
					string fileName = Utilities.GetFileName(base.context.GetSession(), targetName);
					string baseName = Utilities.GetFileBaseName(base.context.GetSession(), targetName);
					string scriptPath = Utilities.CombinePath(location, fileName);
					bool exists = Utilities.FileExists(scriptPath);
					if (exists) {
						this.iterator = this.RunScriptFile(scriptPath, base.headers);
					} else {
						string script = base.resolver.P(fileName);
						bool missing = Utilities.IsNullOrEmpty(script);
						if (missing) {
							string msg = baseName;
							string schema = base.connection.GetSchemaSetting();
							bool hasSchema = schema != null && schema.Length > 0;
							if (hasSchema) {
								msg = schema + "." + msg;
							}
							base.connection.SetAttribute(MessageCatalog.Format("Invalid object name '{0}'.", new object[] {
								msg
							}), 2);
							// Leaves the iterator null; GetRows then returns an empty list and
							// still releases the slot and permit.
							return;
						}
						this.iterator = this.RunGenerated(script, fileName, location, base.headers, this.schemaApplier);
					}
				}
			}
			bool hasIterator = this.iterator != null;
			if (hasIterator) {
				this.iterator.SetOverflowPolicy(1);
				this.iterator.SetTimeoutSeconds(-1);
				bool isStatusSink = this.schemaApplier is Asn1Codec.CursorOptions;
				if (isStatusSink) {
					this.iterator.SetStateListener((Asn1Codec.CursorOptions)this.schemaApplier);
				}
			}
		}

		public override ExpressionList<Binding> GetRows() {
			try {
				ExpressionList<Binding> rows = new ExpressionList<Binding>();
				bool noIterator = this.iterator == null;
				if (noIterator) {
					return rows;
				}
				// Waits for items until IsFinished is true or TryWaitForItem returns false; each
				// item is cast to Binding.
				while (!this.iterator.IsFinished() && this.iterator.TryWaitForItem(-1)) {
					rows.Add((Binding)this.iterator.TakeItem());
				}
				return rows;
			} finally {
				// Runs on every exit, so the slot and permit taken in Prepare come back even when
				// draining throws.
				PagedQueryRequest.ReleaseSlot(base.connection, this.queryId, this.slotKey);
			}
		}

		private Asn1Codec.OperationIterator RunScriptFile(string path, ExtraInfoMap headers) {
			Asn1Codec.OperationContext operation = (Asn1Codec.OperationContext)base.context.GetSession();
			Asn1Codec.RequestContext requestContext = operation.GetSource();
			Asn1Codec.ScriptDocument parser = new Asn1Codec.ScriptDocument(path);
			requestContext.GetOutputSettings().ctc = true;
			requestContext.GetOutputSettings().Q = base.connection.GetLocation();
			parser.OpenScript();
			// Unlike the other two paths, this one passes no response writer for a script file.
			Asn1Codec.OperationIterator result = Asn1Codec.OperationIterator.Create(operation, parser, null, headers, null, true);
			return result;
		}

		private Asn1Codec.OperationIterator CreateIterator(object source, ExtraInfoMap headers, Asn1Codec.IResponseWriter applier) {
			Asn1Codec.OperationContext operation = (Asn1Codec.OperationContext)base.context.GetSession();
			Asn1Codec.OperationIterator result = Asn1Codec.OperationIterator.Create(operation, source, null, headers, applier, true);
			return result;
		}

		private Asn1Codec.OperationIterator RunGenerated(string script, string fileName, string location, ExtraInfoMap headers, Asn1Codec.IResponseWriter applier) {
			Asn1Codec.OperationContext operation = (Asn1Codec.OperationContext)base.context.GetSession();
			Asn1Codec.RequestContext requestContext = operation.GetSource();
			Asn1Codec.ScriptDocument parser = new Asn1Codec.ScriptDocument(null);
			requestContext.GetOutputSettings().ctc = true;
			requestContext.GetOutputSettings().Q = base.connection.GetLocation();
			parser.Parse(location, fileName, script, null, null);
			Asn1Codec.OperationIterator result = Asn1Codec.OperationIterator.Create(operation, parser, null, headers, applier, true);
			return result;
		}

		private static int GetMaxThreads(IDataConnection connection) {
			// Defaults to 5; a value that ParseInt rejects with NamedException also gives 5, while
			// "8" gives 8.
			int maxThreads = 5;
			string connectionProperty = connection.GetConnectionProperty("MaxThreads");
			int result;
			try {
				maxThreads = Utilities.ParseInt(connectionProperty, 5);
			} catch (NamedException) {
				maxThreads = 5;
			}
			result = maxThreads;
			return result;
		}

		private static int AcquireSlot(IDataConnection connection, string queryId, ExtraInfoMap headers) {
			int slot = 0;
			Semaphore semaphore = null;
			string connectionProperty = connection.GetConnectionProperty("_userconnection");
			// The user connection property names the keys of both tables, so it must be set.
			bool missing = Utilities.IsNullOrEmpty(connectionProperty);
			if (missing) {
				throw new NamedException("mirorel:pageresult:acquire page", "Unknown connection.  Shouldn't happen!");
			}
			object semaphoreLock;
			Monitor.Enter(semaphoreLock = PagedQueryRequest.semaphores);
			try {
				// Key example: user connection "u1" and query "q" give "u1:q". The first request
				// for a key fixes its permit count, and later MaxThreads changes do not resize an
				// existing semaphore.
				bool known = PagedQueryRequest.semaphores.ContainsKey(connectionProperty + ":" + queryId);
				if (!known) {
					int maxThreads = PagedQueryRequest.GetMaxThreads(connection);
					semaphore = new Semaphore(maxThreads, maxThreads);
					PagedQueryRequest.semaphores.Replace(connectionProperty + ":" + queryId, semaphore);
				} else {
					semaphore = PagedQueryRequest.semaphores.Get(connectionProperty + ":" + queryId);
				}
			} finally {
				Monitor.Exit(semaphoreLock);
			}
			ConcurrencySlots slots = null;
			object slotsLock;
			Monitor.Enter(slotsLock = PagedQueryRequest.slotsByConnection);
			try {
				// Slots are shared by all queries of one user connection, while semaphores are per
				// query; with MaxThreads 2, a third concurrent request on "u1" waits in Acquire.
				bool known = PagedQueryRequest.slotsByConnection.ContainsKey(connectionProperty);
				if (!known) {
					int maxThreads = PagedQueryRequest.GetMaxThreads(connection);
					slots = new ConcurrencySlots(maxThreads);
					PagedQueryRequest.slotsByConnection.Replace(connectionProperty, slots);
				} else {
					slots = PagedQueryRequest.slotsByConnection.Get(connectionProperty);
				}
			} finally {
				Monitor.Exit(slotsLock);
			}
			// The wait for a free slot runs outside the slots lock, so acquires on other
			// connections go on.
			slot = slots.Acquire();
			// The slot index is stored as text under "iterator@key" before the semaphore wait;
			// Prepare later hands these headers to the iterator.
			headers.a("iterator@key", slot + "");
			try {
				// Times out after 120000 ms, which is two minutes. Any failure, the timeout
				// included, is rethrown as a generic acquire failure, and the slot taken above is
				// given back.
				bool timedOut = !semaphore.WaitOne(120000);
				if (timedOut) {
					throw new NamedException("mirorel:iterator", "Timeout.");
				}
			} catch (Exception) {
				slots.Release(slot);
				throw new NamedException("mirorel:iterator", "semaphore acquire failed.");
			}
			int result = slot;
			return result;
		}

		private static void ReleaseSlot(IDataConnection connection, string queryId, int slot) {
			Semaphore semaphore = null;
			string connectionProperty = connection.GetConnectionProperty("_userconnection");
			// Looks entries up by the same keys as AcquireSlot; an entry that ResetConnection or
			// ReleaseQuery has already removed is skipped, so only what still exists is released.
			bool known = PagedQueryRequest.semaphores.ContainsKey(connectionProperty + ":" + queryId);
			if (known) {
				semaphore = PagedQueryRequest.semaphores.Get(connectionProperty + ":" + queryId);
			}
			known = PagedQueryRequest.slotsByConnection.ContainsKey(connectionProperty);
			if (known) {
				ConcurrencySlots slots = PagedQueryRequest.slotsByConnection.Get(connectionProperty);
				slots.Release(slot);
			}
			known = semaphore != null;
			if (known) {
				semaphore.Release(1);
			}
		}

		/// <summary>
		/// Drops every semaphore whose key starts with the user connection and a colon, then clears
		/// and pulses that connection's slots, which wakes any waiters in Acquire. The
		/// ConcurrencySlots object itself stays in its table.
		/// </summary>
		public static void ResetConnection(IDataConnection connection) {
			string connectionProperty = connection.GetConnectionProperty("_userconnection");
			object semaphoreLock;
			Monitor.Enter(semaphoreLock = PagedQueryRequest.semaphores);
			try {
				ListEnumerator keys = PagedQueryRequest.semaphores.GetKeyList();
				while (keys.HasMore()) {
					string key = (string)keys.NextItem();
					// The colon keeps "u1" from matching the keys of "u10".
					bool matches = key.StartsWith(connectionProperty + ":");
					if (matches) {
						PagedQueryRequest.semaphores.Take(key);
					}
				}
			} finally {
				Monitor.Exit(semaphoreLock);
			}
			object slotsLock;
			Monitor.Enter(slotsLock = PagedQueryRequest.slotsByConnection);
			try {
				bool known = PagedQueryRequest.slotsByConnection.ContainsKey(connectionProperty);
				if (known) {
					ConcurrencySlots slots = PagedQueryRequest.slotsByConnection.Get(connectionProperty);
					slots.ReleaseAll();
				}
			} finally {
				Monitor.Exit(slotsLock);
			}
		}

		/// <summary>
		/// Removes only this query's semaphore but frees all slots of the user connection,
		/// including those held by its other queries.
		/// </summary>
		public static void ReleaseQuery(IDataConnection connection, string queryId) {
			string connectionProperty = connection.GetConnectionProperty("_userconnection");
			object semaphoreLock;
			Monitor.Enter(semaphoreLock = PagedQueryRequest.semaphores);
			try {
				bool known = PagedQueryRequest.semaphores.ContainsKey(connectionProperty + ":" + queryId);
				if (known) {
					PagedQueryRequest.semaphores.Take(connectionProperty + ":" + queryId);
				}
			} finally {
				Monitor.Exit(semaphoreLock);
			}
			object slotsLock;
			Monitor.Enter(slotsLock = PagedQueryRequest.slotsByConnection);
			try {
				bool known = PagedQueryRequest.slotsByConnection.ContainsKey(connectionProperty);
				if (known) {
					ConcurrencySlots slots = PagedQueryRequest.slotsByConnection.Get(connectionProperty);
					slots.ReleaseAll();
				}
			} finally {
				Monitor.Exit(slotsLock);
			}
		}

		/// <summary>
		/// Keyed by user connection; the table is also its own lock object.
		/// </summary>
		private static TypedHashtable<string, ConcurrencySlots> slotsByConnection = new TypedHashtable<string, ConcurrencySlots>();

		/// <summary>
		/// Keyed by user connection, a colon and the query id; the table is also its own lock
		/// object.
		/// </summary>
		private static TypedHashtable<string, Semaphore> semaphores = new TypedHashtable<string, Semaphore>();
	}
}
