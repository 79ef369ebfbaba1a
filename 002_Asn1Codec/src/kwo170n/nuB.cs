/*
 * Copies rows from a source table, taken from the parsed statement in dog, into a cache table,
 * either all at once or in time windows on a time-check column. X is the entry point: it takes a
 * lock named after the cache table, reads the last-modified time, may skip within a tolerance,
 * creates the cache table, replicates deletions, then loops over windows until the present. SQL
 * text is built with nTw builders and run through ExecuteOnCache. Status rows are written through
 * nZk after each window and on failure. The fields j, o and dog are set once in the constructor
 * and shared by every instance method.
 */
using System;
using System.Collections;
namespace kwo170n
{
	internal class nuB
	{
		/// <summary>
		/// Passed to u on the current time in ReplicateDeletes; a since value earlier than that
		/// result is raised to it, so the delete query never reaches further back.
		/// </summary>
		private const int DeletedCheckOffset = -28;
		protected internal nvL j;
		protected internal nuT o;
		protected internal EFX dog;
		/// <summary>
		/// Starts false; f sets it. In X it both allows the cache tolerance to apply and lifts the
		/// CacheProvider requirement.
		/// </summary>
		private CH.w options;
		internal nuB(nvL connection, EFX query)
		{
			options = new CH.w();
			options.o = false;
			j = connection;
			dog = query;
			// o comes from the connection and gets the connection assigned back to its R before
			// any method uses it.
			o = j.mE().K();
			o.R = j;
		}
		public void f(bool value)
		{
			options.o = value;
		}
		/// <summary>
		/// Resolves the source and cache tables the same way X does but only returns
		/// GetLastModified, without taking the lock; yields null when the check column resolves to
		/// "*".
		/// </summary>
		public EHa i()
		{
			ERg statement = dog.FQ();
			EFi source = (EFi)(object)statement;
			StatementTable sourceTable = GetSourceTable(source);
			StatementTable cacheTable = GetCacheTable(o, source);
			string checkColumn = GetTimeCheckColumn(j, sourceTable.f());
			return GetLastModified(cacheTable, source.E(), checkColumn);
		}
		/// <summary>
		/// Every statement is run through here: a command is built from j with the SQL text, tagged
		/// with cacheKey when that is non-empty and the executor supports it, and run with the
		/// parameters. The caller must close the returned cursor.
		/// </summary>
		private IResultCursor ExecuteOnCache(string cacheKey, StatementParameterList parameters, string sql, bool flag)
		{
			nLO command = new nLT().lV(j, 1, sql);
			nLX executor = (object)command as nLX;
			if (!StringTools.jd(cacheKey) && (object)executor is nHC)
			{
				((nHC)(object)executor).f(cacheKey);
			}
			executor.r().mE().BM(flag);
			if ((object)executor is naZ)
			{
				((naZ)(object)executor).Q(1);
			}
			return (IResultCursor)executor.tA(parameters);
		}
		private bool CacheTableExists(StatementTable table)
		{
			return o.N(table);
		}
		/// <summary>
		/// Keeps the first column of the last row read, so a count query yields its single value.
		/// Any error is logged and the result stays 0, which makes ReplicateDeletes skip. The
		/// success line is logged even after an error.
		/// </summary>
		private int CountCacheRows(StatementTable table, string column)
		{
			int result = 0;
			IResultCursor reader = null;
			EF log = new EF();
			long start = kwo170n.E.T();
			try
			{
				try
				{
					o.B();
					string sql = BuildCountQuery(table, column);
					log.l(TwoPartConcatProxy.B<string, string>("Executed cache query: ", sql, 'Ē', 258));
					reader = o.ExecuteQuery(new ESa(EFX.m(sql), 1), null, 0) as IResultCursor;
					while (reader.Next())
					{
						result = (int)reader.GetValue(0, 11);
					}
				}
				catch (Exception ex)
				{
					log.l(TwoPartConcatProxy.B<string, string>("Error: ", StringTools.FK(ex), 'ͩ', 889));
					j.et(nXk.Y<object>(log, 900, 'ω'), 0);
				}
			}
			finally
			{
				// o.O() runs in every case and its own failure is swallowed, so the reader is
				// still closed afterwards.
				try
				{
					o.O();
				}
				catch (Exception)
				{
				}
				if (reader != null)
				{
					try
					{
						reader.Close();
					}
					catch (Exception)
					{
					}
				}
			}
			long end = kwo170n.E.T();
			log.l(" Success: ");
			log.l("(").l((object)(end - start)).l(" ms)");
			j.et(log.ToString(), 1);
			return result;
		}
		/// <summary>
		/// Returns null for "*". The nZk status record is asked first; the MAX query on the cache
		/// table runs only when the record gives null. A non-null result is shifted by Z(-dmg), the
		/// same dmg that X adds into its tolerance.
		/// </summary>
		private EHa GetLastModified(StatementTable cacheTable, string tableName, string checkColumn)
		{
			if (Ek.p(checkColumn, "*"))
			{
				return null;
			}
			IResultCursor reader = null;
			EF log = new EF();
			long start = kwo170n.E.T();
			nZk status = new nZk(o);
			EHa lastModified = status.a(cacheTable, tableName);
			status.X();
			if (lastModified == null)
			{
				try
				{
					try
					{
						o.B();
						string sql = BuildMaxQuery(cacheTable, checkColumn);
						log.l(ProviderLogMessages.E("Get last modified datetime from '{0}' cache table.", new object[] { cacheTable.f() }));
						reader = o.ExecuteQuery(new ESa(EFX.m(sql), 1), null, 0) as IResultCursor;
						while (reader.Next())
						{
							lastModified = (EHa)reader.GetValue(0);
						}
					}
					catch (Exception ex)
					{
						// A space separates this error from any earlier text already in the log.
						if (log.x > 0)
						{
							log.l(" ");
						}
						log.l(ProviderLogMessages.E("Error: {0}", new object[] { StringTools.FK(ex) }));
						j.et(nXk.Y<object>(log, 336, 'ĝ'), 5);
					}
				}
				finally
				{
					if (reader != null)
					{
						try
						{
							reader.Close();
						}
						catch (Exception)
						{
						}
					}
					try
					{
						o.O();
					}
					catch (Exception)
					{
					}
				}
			}
			long end = kwo170n.E.T();
			EF entry = log.l(" ");
			entry.l(ProviderLogMessages.E("Success: ({0} ms).", new object[] { end - start }));
			j.et(nXk.Y<object>(log, 438, 'ǻ'), 1);
			if (lastModified != null)
			{
				lastModified.Z(-o.N().dmg);
			}
			return lastModified;
		}
		/// <summary>
		/// Runs functionName(checkColumn) on the source through ExecuteOnCache. A value is parsed
		/// only when the cursor has exactly one column and at least one row; every error is
		/// swallowed and gives null, so X then copies with no lower bound.
		/// </summary>
		private EHa GetMinimumFromSource(string cacheKey, StatementTable sourceTable, string checkColumn, string functionName)
		{
			if (Ek.p(checkColumn, "*"))
			{
				return null;
			}
			string sql = BuildMinQuery(sourceTable, functionName, checkColumn);
			IResultCursor reader = null;
			try
			{
				try
				{
					reader = ExecuteOnCache(cacheKey, null, sql, false);
					if (reader.GetColumnCount() == 1)
					{
						if (reader.Next())
						{
							// The value is joined with an empty string to get text before EHa.f
							// parses it.
							return EHa.f(ConcatProxy.K<object, object>(reader.GetValue(0), "", '-', 'R'));
						}
					}
				}
				catch (Exception)
				{
				}
			}
			finally
			{
				if (reader != null)
				{
					try
					{
						reader.Close();
					}
					catch (Exception)
					{
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Returns 0 without querying when since is null or when the cache count is 0 or below,
		/// which includes a failed count. Otherwise the delete statement runs with a lower bound no
		/// older than the offset limit, and the rows it affected are returned.
		/// </summary>
		private int ReplicateDeletes(string cacheKey, StatementTable sourceTable, StatementTable cacheTable, string checkColumn, EHa since)
		{
			if (since == null)
			{
				return 0;
			}
			if (CountCacheRows(cacheTable, checkColumn) <= 0)
			{
				return 0;
			}
			EHa from = new EHa(since.yI());
			EHa limit = EHa.y();
			limit.u(DeletedCheckOffset);
			// Example: if since is older than now shifted by -28 through u, the bound becomes that
			// shifted time; a more recent since is used unchanged.
			if (from.lE(limit) < 0)
			{
				from = limit;
			}
			string sql = BuildDeletedQuery(cacheTable, sourceTable, checkColumn, from);
			IResultCursor reader = null;
			int affected = 0;
			try
			{
				try
				{
					reader = ExecuteOnCache(cacheKey, null, sql, false);
					affected = reader.GetRowsAffected();
				}
				catch (Exception)
				{
					// The error propagates unless the ReplicateIgnoreDeletedErrors property is
					// true or o.N().dmj is set; in those cases only a warning is logged and 0 is
					// returned.
					if (!(StringTools.FV(j.GetConnectionProperty("ReplicateIgnoreDeletedErrors"), false) || o.N().dmj))
					{
						throw;
					}
					j.et(ProviderLogMessages.E("Warning: ReplicateIgnoreDeletedErrors is set to true, an error occured in GETDELETED but was ignored.", new object[0]), 1);
				}
			}
			finally
			{
				if (reader != null)
				{
					try
					{
						reader.Close();
					}
					catch (Exception)
					{
					}
				}
			}
			return affected;
		}
		/// <summary>
		/// Used when the provider reports niC. The cache table is first ensured with a select-all
		/// statement. The source columns are then split so that each batch selects at most
		/// maxColumns columns, with every key column repeated in each batch. Each batch is copied
		/// with ReplicateRows, and only the count from the last batch is returned.
		/// </summary>
		private int ReplicateInBatches(string cacheKey, StatementTable sourceTable, StatementTable cacheTable, string checkColumn, EHa from, EHa to, bool inclusive, bool flag)
		{
			ExecuteOnCache(cacheKey, null, BuildCreateTableQuery(cacheTable, sourceTable), flag);
			int maxColumns = 126;
			int result = 0;
			int keyCount = 0;
			nn<string, npw> tableColumns = new nn<string, npw>();
			npT<ColumnDescription> columns = nLj.L((IConnectionInfo)j, sourceTable.y(), sourceTable.v(), sourceTable.f());
			tableColumns.t(Http2ConnectionState.T<string>(sourceTable.f(), 824, '̟'), (npw)(object)columns);
			CloneableList<ERj> keyColumns = new CloneableList<ERj>();
			CloneableList<ERj> otherColumns = new CloneableList<ERj>();
			for (int index = 0; index < ((npw)(object)columns).y(); index++)
			{
				ColumnDescription column = (ColumnDescription)((npw)(object)columns).L(index);
				// A column is left out when its ISPSEUDOCOLUMN property is non-empty and, after
				// Http2ConnectionState.T, does not equal "true"; key columns are kept regardless.
				bool skipColumn = !StringTools.jd(column.v("ISPSEUDOCOLUMN")) && !StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(column.v("ISPSEUDOCOLUMN"), 294, 'ā'), "true", 698, 640);
				if (column.af())
				{
					keyColumns.Add(new EFg(column.P()));
					keyCount++;
				}
				else if (!skipColumn)
				{
					otherColumns.Add(new EFg(column.P()));
				}
			}
			// With no key column, the batches could not be joined back together, so a table wider
			// than maxColumns is rejected.
			if (keyColumns.v() == 0 && ((npw)(object)columns).y() > maxColumns)
			{
				throw new Exception("This table cannot be replicated");
			}
			ng<EFC> queries = new ng<EFC>();
			CloneableList<ERj> batch = new CloneableList<ERj>();
			bool providerFlag = o.S().uQ();
			for (int index = 1; index <= otherColumns.v(); index++)
			{
				batch.Add(otherColumns.u(index - 1));
				// Example: with 2 keys and 300 other columns, batches close at 124, 248 and 300
				// columns, giving three queries of 126, 126 and 54 columns with the keys included.
				// No other columns means no queries and a result of 0.
				if (index % (maxColumns - keyCount) == 0 || index == otherColumns.v())
				{
					batch.K(keyColumns);
					EFC query = BuildSelect(tableColumns, sourceTable, batch, o.S().uw(), o.N(), providerFlag);
					queries.Add(query);
					batch.Clear();
				}
			}
			nS<EFC> enumerator = queries.x() as nS<EFC>;
			try
			{
				while (enumerator.MoveNext())
				{
					result = ReplicateRows(cacheKey, cacheTable, checkColumn, from, to, inclusive, true, enumerator.i);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return result;
		}
		private int ReplicateRows(string cacheKey, StatementTable cacheTable, string checkColumn, EHa from, EHa to, bool inclusive, bool flag, EFC query)
		{
			ERg statement = new ERg((njv)null);
			if (o.N().dmn)
			{
				statement.Z(true);
			}
			statement.Wh(cacheTable);
			EFZ select = (EFZ)query.nY();
			StatementParameterList parameters = null;
			ERX fromCondition = null;
			ERX toCondition = null;
			if (from != null || to != null)
			{
				bool convertToGmt = j.m("convertdatetimetogmt", false);
				parameters = new StatementParameterList();
				if (from != null)
				{
					if (inclusive)
					{
						fromCondition = new ERX((SqlExpressionNode)new EFg(checkColumn), PredicateOperator.Y, (SqlExpressionNode)new EgM("@p1"));
					}
					else
					{
						fromCondition = new ERX((SqlExpressionNode)new EFg(checkColumn), PredicateOperator.F, (SqlExpressionNode)new EgM("@p1"));
					}
					parameters.Add(new StatementParameter("@p1", 6, convertToGmt ? (object)from.L() : from));
				}
				if (from != null && to != null)
				{
					if (to != null)
					{
						string text = "@p2";
						if (from == null)
						{
							text = "@p1";
						}
						toCondition = new ERX((SqlExpressionNode)new EFg(checkColumn), PredicateOperator.j, (SqlExpressionNode)new EgM(text));
						parameters.Add(new StatementParameter(text, 6, convertToGmt ? (object)to.L() : to));
					}
				}
			}
			// Both bounds are joined with BooleanOperator.t; with only one bound, that condition
			// stands alone; with none, every row is selected.
			if (fromCondition != null && toCondition != null)
			{
				select.Wj(new ERB(fromCondition, BooleanOperator.t, toCondition));
			}
			else if (fromCondition != null)
			{
				select.Wj(fromCondition);
			}
			else if (toCondition != null)
			{
				select.Wj(toCondition);
			}
			statement.i(select);
			nTw builder = nTw.P() as nTw;
			builder.S(statement);
			IResultCursor reader = ExecuteOnCache(cacheKey, parameters, builder.L(), flag);
			int result;
			try
			{
				result = reader.GetRowsAffected();
			}
			finally
			{
				reader.Close();
			}
			return result;
		}
		/// <summary>
		/// Builds the statement that creates or fills the cache table from query. w(true) is chosen
		/// only when the source is not nG and either the source is nq or dmd is set; otherwise
		/// N(true). Q(true) is set when dmo is set or no usable check column exists.
		/// </summary>
		private void CreateCacheTable(string cacheKey, EFi source, StatementTable cacheTable, EFC query, string checkColumn)
		{
			ERg statement = new ERg((njv)null);
			bool first = source != null && source.nG();
			bool second = source != null && source.nq() || o.N().dmd;
			if (!first && second)
			{
				statement.w(true);
			}
			else
			{
				statement.N(true);
			}
			statement.J(true);
			if (o.N().b)
			{
				statement.T(true);
			}
			if (o.N().dmo || checkColumn == null || StringEqualsProxy.Q<string, string>(checkColumn, "*", 335, 373))
			{
				statement.Q(true);
			}
			statement.Wh(cacheTable);
			statement.i(query);
			nTw builder = nTw.P() as nTw;
			builder.S(statement);
			ExecuteOnCache(cacheKey, null, builder.L(), false);
		}
		public nHj X(string b)
		{
			EHa startTime = EHa.y();
			EHa lastRunTime = null;
			// Example: dmg 0 and no CacheTolerance give 600. The tolerance is zeroed unless
			// options.o is set and neither wI().b nor wI().dmo is set, so the skip check below
			// then never fires.
			int tolerance = o.N().dmg + j.N("CacheTolerance", 600);
			if (!(options.o && !j.mE().wI().b && !j.mE().wI().dmo))
			{
				tolerance = 0;
			}
			string cacheProvider = j.GetConnectionProperty("cacheprovider") as string;
			string cacheLocation = j.GetConnectionProperty("cachelocation") as string;
			// Throws only when options.o is false, cacheprovider is null or empty, and
			// cachelocation is non-empty.
			if (!(options.o || cacheProvider != null && !StringEqualsProxy.Q<string, string>(cacheProvider, "", 456, 498) || cacheLocation == null || StringEqualsProxy.Q<string, string>(cacheLocation, "", 45, 23)))
			{
				throw ProviderMessages.T("Replicate", "The CacheProvider property is required for REPLICATE commands.", new object[0]);
			}
			// An interval of 0 or below makes NextWindow return null, so everything after the
			// lower bound is copied in one pass.
			int interval = o.N().K();
			string minimumFunction = ProcessOptions.A.L(OptionKey.RF, (string)null) as string;
			ERg statement = dog.FQ();
			EFi source = (EFi)(object)statement;
			StatementTable sourceTable = GetSourceTable(source);
			StatementTable cacheTable = GetCacheTable(o, source);
			string cacheTableName = source.E();
			string checkColumn = GetTimeCheckColumn(j, sourceTable.f());
			object selectedColumns = source.r();
			nn<string, npw> tableColumns = new nn<string, npw>();
			npT<ColumnDescription> columns = nLj.L((IConnectionInfo)j, sourceTable.y(), sourceTable.v(), sourceTable.f());
			tableColumns.t(Http2ConnectionState.T<string>(sourceTable.f(), 953, 'Ξ'), (npw)(object)columns);
			CloneableList<ERj> replicateColumns = GetReplicateColumns((npw)(object)columns, source.nV(), selectedColumns as CloneableList<ERj>);
			bool providerFlag = o.S().uQ();
			EFC selectQuery = BuildSelect(tableColumns, sourceTable, replicateColumns, o.S().uw(), o.N(), providerFlag);
			// The lock is acquired inside the try with a wait from ReplicateWaitTime (default
			// 1200000), so the finally block calls nR on it even when acquiring fails.
			string lockName = nuM.F(j, cacheTable.y(), cacheTable.v(), cacheTable.N()) as string;
			nuX cacheLock = nui.N(lockName, nuC.T) as nuX;
			nuO status = new nuO(o.S(), cacheTable);
			try
			{
				int waitTime = StringTools.FK(j.GetConnectionProperty("ReplicateWaitTime"), 1200000);
				cacheLock.Wo(waitTime);
				EHa lastModified = GetLastModified(cacheTable, cacheTableName, checkColumn);
				// The skip returns a zero count and writes no status row.
				if (lastModified != null && tolerance > 0 && EHa.y().g(lastModified, 3) < tolerance)
				{
					j.et(RvB.J<string, string, string>("LastModifiedTime, '", nXk.Y<object>(lastModified, 747, 'ʦ'), "' is within Cache Tolerance. Skipping Replicate command.", 'Ú', 236), 2);
					return (nHj)(object)new nBB((ng<IScriptItem>)null, 0);
				}
				j.et(ProviderLogMessages.E("Executed query: [{0}].", new object[] { dog.C() }), 2);
				EHa upperBound = null;
				bool cacheExists = CacheTableExists(cacheTable);
				// Computed before the cache may be reset below, so a full-replicate table keeps no
				// start date or minimum lower bound only when no cache table existed.
				bool fullReplicate = IsFullReplicate(cacheExists, sourceTable);
				int deletedCount = 0;
				bool inclusive = false;
				status.nY();
				// When wI().b or dmo is set, an existing cache's status is cleared and it is
				// treated as new. The last-modified time is then dropped and deletions are not
				// replicated.
				if ((j.mE().wI().b || j.mE().wI().dmo) && cacheExists)
				{
					ResetCacheStatus(o, cacheTable);
					status.nR();
					cacheExists = false;
				}
				CreateCacheTable(b, source, cacheTable, selectQuery, checkColumn);
				// A "*" check column leaves both bounds null, so the loop makes a single unbounded
				// pass.
				if (!Ek.p(checkColumn, "*"))
				{
					if (!cacheExists)
					{
						lastModified = null;
					}
					// The ReplicateStartDate text in pa is only used when nothing else gave a
					// lower bound; a parse failure becomes a ReplicationException.
					if (!fullReplicate && lastModified == null)
					{
						string startDate = o.N().pa as string;
						if (!StringTools.jd(startDate))
						{
							try
							{
								lastModified = EHa.f(startDate);
							}
							catch (Exception)
							{
								throw ProviderMessages.T("ReplicationException", "Failed to parse ReplicateStartDate.", new object[0]);
							}
						}
					}
					// The minimum from the source is itself a row value, so the first pass uses
					// the inclusive operator to keep those rows; it is reset after that pass.
					if (!fullReplicate && lastModified == null && !StringTools.jd(minimumFunction))
					{
						lastModified = GetMinimumFromSource(b, sourceTable, checkColumn, minimumFunction);
						inclusive = true;
					}
					upperBound = NextWindow(lastModified, interval);
					// Deletions are replicated only against a cache that existed before this run,
					// using the bound found above.
					if (SupportsDeletes(j, statement, sourceTable) && cacheExists)
					{
						deletedCount = ReplicateDeletes(b, sourceTable, cacheTable, checkColumn, lastModified);
					}
				}
				int affected = 0;
				int total = 0;
				if (!StringTools.jd(b))
				{
					nQY.N(b, true);
				}
				// Each pass copies rows between lastModified and upperBound, then moves
				// lastModified up to upperBound. Example: with interval 30, the next bound is
				// lastModified+30 through J while that is earlier than now. Once it is not,
				// NextWindow gives null, the last pass has no upper limit and the loop ends.
				while (true)
				{
					if (lastModified != null)
					{
						// The copy is kept so the error path can record where the failed window
						// began.
						lastRunTime = new EHa(lastModified.yI());
					}
					if ((object)o.S().uk() is niC)
					{
						affected = ReplicateInBatches(b, sourceTable, cacheTable, checkColumn, lastModified, upperBound, inclusive, true);
					}
					else
					{
						affected = ReplicateRows(b, cacheTable, checkColumn, lastModified, upperBound, inclusive, true, selectQuery);
					}
					if (inclusive)
					{
						inclusive = false;
					}
					// A negative count ends the loop without adding to total or writing status.
					if (affected <= -1)
					{
						break;
					}
					total += affected;
					// total is cumulative, so each status row reports all rows copied so far in
					// this run.
					WriteStatus(o, "", cacheTable, upperBound != null ? upperBound : startTime, startTime, total);
					if (upperBound == null)
					{
						break;
					}
					lastModified = new EHa(upperBound.yI());
					if (affected == 0)
					{
						upperBound = NextWindow(upperBound, interval);
					}
					else
					{
						upperBound = NextWindow(lastModified, interval);
					}
				}
				EHa endTime = EHa.y();
				EF log = new EF();
				log.l(ProviderLogMessages.E("Executed query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).", new object[]
				{
					dog.C(),
					deletedCount,
					total,
					StringTools.Kg(endTime.yI(), startTime.yI(), "millisecond")
				}));
				j.et(nXk.Y<object>(log, 794, '͗'), 1);
				status.nk();
				return (nHj)(object)new nBB((ng<IScriptItem>)null, total);
			}
			catch (Asn1Codec.ReplicationBusyException)
			{
				return (nHj)(object)new nBB((ng<IScriptItem>)null, 0);
			}
			catch (Exception ex)
			{
				// When dnp is absent or flagged dld or e, the stored time is cleared. Otherwise it
				// is advanced by one interval, or kept when NextWindow gives null. The error is
				// then recorded with count -1, dnp is released, and the exception is rethrown.
				if (j.mE().ddt.dnp == null || j.mE().ddt.dnp.dld || j.mE().ddt.dnp.e)
				{
					lastRunTime = null;
				}
				else
				{
					EHa next = NextWindow(lastRunTime, interval);
					lastRunTime = next != null ? next : lastRunTime;
				}
				status.nY();
				WriteStatus(o, StringTools.FK(ex), cacheTable, lastRunTime, startTime, -1);
				if (j.mE().ddt.dnp != null)
				{
					j.mE().ddt.dnp.D();
					j.mE().ddt.dnp = null;
				}
				throw;
			}
			finally
			{
				cacheLock.nR();
				if (b != null)
				{
					nQY.N(b, false);
				}
			}
		}
		private void ResetCacheStatus(nuT provider, StatementTable table)
		{
			nZk status = new nZk(provider);
			status.f(table);
			status.X();
		}
		/// <summary>
		/// An empty error writes state "S" with a "Records affected: N" message; any other text
		/// writes state "E" with that text as the message.
		/// </summary>
		private void WriteStatus(nuT provider, string error, StatementTable table, EHa to, EHa from, int count)
		{
			nZk status = new nZk(provider);
			string state;
			string message;
			if (StringTools.jd(error))
			{
				state = "S";
				message = ConcatProxy.K<object, object>("Records affected: ", (object)count, 'ƽ', 'ǂ') as string;
			}
			else
			{
				state = "E";
				message = error;
			}
			status.T(table, to, from, state, message);
			status.X();
		}
		/// <summary>
		/// Joins name and suffix. When provider.uQ() is true, maxLength is positive and aR.h of the
		/// result exceeds it, the name is cut with Ek.M to maxLength minus aR.h of the suffix
		/// before the suffix is added again, so the suffix is never cut.
		/// </summary>
		public static string i(nug provider, int maxLength, string name, string suffix)
		{
			string result = TwoPartConcatProxy.B<string, string>(name, suffix, '¾', 174) as string;
			if (provider.uQ() && maxLength > 0 && aR.h<string>(result, 'J', '/') > maxLength)
			{
				result = TwoPartConcatProxy.B<string, string>(Ek.M(name, 0, maxLength - aR.h<string>(suffix, 'Ģ', 'Ň')), suffix, 'ο', 943) as string;
			}
			return result;
		}
		/// <summary>
		/// Returns start advanced by interval through J only when that is earlier than now. A
		/// non-positive interval, a null start or a window reaching the present gives null, which X
		/// reads as the final unbounded pass.
		/// </summary>
		private EHa NextWindow(EHa start, int interval)
		{
			if (interval > 0 && start != null)
			{
				EHa next = new EHa(start.yI());
				next.J(interval);
				if (next.lE(EHa.y()) < 0)
				{
					return next;
				}
			}
			return null;
		}
		/// <summary>
		/// For a setting like "a=x,y;b=z", the entry whose key matches table after
		/// Http2ConnectionState.T gives its comma-split values. No match gives an empty array; an
		/// empty setting gives null.
		/// </summary>
		private static string[] GetListForTable(string table, string setting)
		{
			if (StringTools.jd(setting))
			{
				return null;
			}
			string[] entries = Ek.C(setting, ";");
			for (int index = 0; index < entries.Length; index++)
			{
				string entry = entries[index];
				string key = Ek.C(entry, "=")[0];
				string value = Ek.C(entry, "=")[1];
				if (StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(key, 353, 'ņ'), Http2ConnectionState.T<string>(table, 786, '̵'), 496, 458))
				{
					return Ek.C(value, ",");
				}
			}
			return new string[0];
		}
		/// <summary>
		/// Returns the first candidate that columns.v accepts, or "*" when none does or there are
		/// no candidates.
		/// </summary>
		private static string PickColumn(npw columns, string[] candidates)
		{
			string result = "*";
			if (candidates != null)
			{
				for (int index = 0; index < candidates.Length; index++)
				{
					string candidate = candidates[index];
					if (columns.v(candidate))
					{
						result = candidate;
					}
					if (!StringEqualsProxy.Q<string, string>(result, "*", 305, 267))
					{
						break;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Candidates from the ReplicateTimeCheckColumns property (comma separated) come first,
		/// followed by the global option GQ joined and parsed with ';'. The first candidate that
		/// exists in the table's columns wins; "*" means no check column, and callers then copy
		/// without time bounds.
		/// </summary>
		private static string GetTimeCheckColumn(nvL connection, string table)
		{
			string configured = StringTools.FI(connection.GetConnectionProperty("ReplicateTimeCheckColumns"), "") as string;
			string separator = ";";
			OptionSet settings = ProcessOptions.A;
			string[] defaults = new string[1];
			defaults[0] = "";
			string global = StringTools.RK(separator, settings.i(OptionKey.GQ, defaults)) as string;
			T<string> columns = ParseColumns(configured, table, ',');
			T<string> globalColumns = ParseColumns(global, table, ';');
			columns.v(globalColumns);
			return PickColumn(connection.m((string)null, (string)null, table), (string[])(object)RiM.R<ArrayList, Type>(columns, typeof(string), '̳', 811));
		}
		/// <summary>
		/// Entries without a value apply to every table and are added as they are. Keyed entries
		/// count only when StringTools.Fb matches the key against table, and a value containing
		/// commas is split. Example: "Orders=A,B;C" with ';' for table Orders yields A, B, C.
		/// </summary>
		private static T<string> ParseColumns(string value, string table, char separator)
		{
			T<string> result = new T<string>();
			npQ parser = new npQ(value);
			parser.T(true);
			parser.N(separator);
			KeyValueToken item = parser.Q() as KeyValueToken;
			while (item != null)
			{
				if (item.t == null)
				{
					ListAddProxy.R<object, ArrayList>(result, item.n, 630, 533);
				}
				else if (StringTools.Fb(table, item.n))
				{
					if (FRH.f<string, string>(item.t, ",", 95, '\0'))
					{
						string[] parts = StringTools.lZ(item.t, true, ",") as string[];
						if (parts != null)
						{
							for (int index = 0; index < parts.Length; index++)
							{
								ListAddProxy.R<object, ArrayList>(result, parts[index], 211, 176);
							}
						}
					}
					else
					{
						ListAddProxy.R<object, ArrayList>(result, item.t, 46, 77);
					}
				}
				item = parser.Q() as KeyValueToken;
			}
			return result;
		}
		/// <summary>
		/// Never true for an existing cache. Otherwise true when the table name matches any entry
		/// of option Rj after the same Http2ConnectionState.T transform.
		/// </summary>
		private bool IsFullReplicate(bool cacheExists, StatementTable table)
		{
			if (cacheExists)
			{
				return false;
			}
			string tableName = Http2ConnectionState.T<string>(table.f(), 274, 'ĵ');
			bool result = false;
			string[] array = ProcessOptions.A.J(OptionKey.Rj);
			if (array != null)
			{
				for (int index = 0; index < array.Length; index++)
				{
					if (StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(array[index], 536, 'ȿ'), tableName, 881, 843))
					{
						result = true;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// False when option RQ is off or when the statement's nb() or o.N().l is set. A missing
		/// table description or an empty SupportGetDeleted counts as supported; otherwise that
		/// value is parsed as a bool.
		/// </summary>
		private bool SupportsDeletes(nvL connection, ERE statement, StatementTable table)
		{
			bool excluded = ((ERg)statement).nb() || o.N().l;
			bool enabled = ProcessOptions.A.f(OptionKey.RQ, false);
			if (!enabled || excluded)
			{
				return false;
			}
			TableDescription info = nLj.T(connection, table.y(), table.v(), table.f(), true, false) as TableDescription;
			if (info == null || StringTools.jd(info.w("SupportGetDeleted")))
			{
				return true;
			}
			return StringTools.FV(info.w("SupportGetDeleted"), false);
		}
		private static bool ContainsColumn(CloneableList<ERj> columns, string name)
		{
			for (int index = 0; index < columns.v(); index++)
			{
				if (StringTools.Fb(name, columns.u(index).f()))
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// A nested selection from nV() supplies the source table when present; otherwise the
		/// statement's own nk() does.
		/// </summary>
		private static StatementTable GetSourceTable(EFi source)
		{
			if (source.nV() != null)
			{
				return source.nV().nk() as StatementTable;
			}
			return source.nk() as StatementTable;
		}
		/// <summary>
		/// The cache name comes from source.E() with provider.N().T as the length limit. With a
		/// nested selection, the first two name parts come from source.nk(); otherwise the
		/// provider's uw() supplies the second part.
		/// </summary>
		private static StatementTable GetCacheTable(nuT provider, EFi source)
		{
			string name = i(provider.S(), provider.N().T, source.E(), "");
			StatementTable table;
			if (source.nV() != null)
			{
				table = new StatementTable(source.nk().y(), source.nk().v(), name);
			}
			else
			{
				table = new StatementTable((string)null, provider.S().uw(), name, name, (EFL)null, (StatementTable)null, (EFC)null, (EFR)null);
			}
			return table;
		}
		/// <summary>
		/// BuildMinQuery and BuildCountQuery follow the same pattern with a different function
		/// wrapped around the column.
		/// </summary>
		private static string BuildMaxQuery(StatementTable table, string column)
		{
			nTw builder = nTw.P() as nTw;
			builder.S(new EFZ((njv)null));
			CloneableList<ERj> fields = new CloneableList<ERj>();
			CloneableList<SqlExpressionNode> arguments = new CloneableList<SqlExpressionNode>();
			arguments.Add(new EFg(column));
			fields.Add(new EFR("MAX", "Max", arguments, (EFO)null));
			builder.xL(fields);
			builder.xD(table);
			return builder.L();
		}
		private static string BuildMinQuery(StatementTable table, string functionName, string column)
		{
			nTw builder = nTw.P() as nTw;
			builder.S(new EFZ((njv)null));
			CloneableList<ERj> fields = new CloneableList<ERj>();
			CloneableList<SqlExpressionNode> arguments = new CloneableList<SqlExpressionNode>();
			arguments.Add(new EFg(column));
			fields.Add(new EFR(functionName, "Min", arguments, (EFO)null));
			builder.xL(fields);
			builder.xD(table);
			return builder.L();
		}
		private static string BuildCountQuery(StatementTable table, string column)
		{
			nTw builder = nTw.P() as nTw;
			builder.S(new EFZ((njv)null));
			CloneableList<ERj> fields = new CloneableList<ERj>();
			CloneableList<SqlExpressionNode> arguments = new CloneableList<SqlExpressionNode>();
			arguments.Add(new EFg(column));
			fields.Add(new EFR("COUNT", "Count", arguments, (EFO)null));
			builder.xL(fields);
			builder.xD(table);
			return builder.L();
		}
		/// <summary>
		/// The since time is written into the SQL as a literal of kind P rather than passed as a
		/// parameter.
		/// </summary>
		private static string BuildDeletedQuery(StatementTable cacheTable, StatementTable sourceTable, string column, EHa since)
		{
			EFd deleted = new EFd((njv)null);
			deleted.Wh(sourceTable);
			ERX condition = new ERX((SqlExpressionNode)new EFg(column), PredicateOperator.Y, (SqlExpressionNode)new EgM(new SqlLiteral(SqlLiteralKind.P, nXk.Y<object>(since, 746, 'ʧ'))));
			deleted.Wj(condition);
			nTw builder = nTw.P() as nTw;
			ERg statement = new ERg((njv)null);
			statement.Wh(cacheTable);
			statement.i(deleted);
			builder.S(statement);
			return builder.L();
		}
		/// <summary>
		/// Egi is the same select-all marker that GetReplicateColumns treats as selecting every
		/// column.
		/// </summary>
		private static string BuildCreateTableQuery(StatementTable cacheTable, StatementTable sourceTable)
		{
			EFZ select = new EFZ((njv)null);
			CloneableList<ERj> fields = new CloneableList<ERj>();
			fields.Add(new Egi());
			select.Wh(sourceTable);
			select.Wd(fields);
			nTw builder = nTw.P() as nTw;
			ERg statement = new ERg((njv)null);
			statement.Wh(cacheTable);
			statement.J(true);
			statement.i(select);
			builder.S(statement);
			return builder.L();
		}
		/// <summary>
		/// The SQL text is built, parsed again with EFX.m and passed through nHX together with the
		/// table's column descriptions, and the prepared query from parsed.a() is returned.
		/// </summary>
		private static EFC BuildSelect(nn<string, npw> tableColumns, StatementTable table, CloneableList<ERj> fields, string schema, niL settings, bool flag)
		{
			nTw builder = nTw.P() as nTw;
			builder.S(new EFZ((njv)null));
			builder.xL(fields);
			builder.xD(table);
			EFX parsed = EFX.m(builder.L()) as EFX;
			nHX prepared = new nHX(tableColumns, parsed.Q(), true, schema, settings, flag);
			prepared.O(parsed);
			return parsed.a() as EFC;
		}
		/// <summary>
		/// Without a selection, every non-excluded column is returned. A selection containing Egi
		/// does the same. Otherwise the selected columns, minus the excluded ones, are returned
		/// with their second names. Throws unless a key column is among the selected ones, since no
		/// check is made on whether excluded columns are keys.
		/// </summary>
		private static CloneableList<ERj> GetReplicateColumns(npw columns, ERE selection, CloneableList<ERj> excluded)
		{
			CloneableList<ERj> result = new CloneableList<ERj>();
			bool selectAll = selection == null;
			bool hasKey = selectAll;
			if (selection != null)
			{
				CloneableList<ERj> selected = selection.nt() as CloneableList<ERj>;
				for (int index = 0; index < selected.v(); index++)
				{
					ERj column = selected.u(index);
					if (column is Egi)
					{
						selectAll = true;
						hasKey = true;
						break;
					}
					if (!ContainsColumn(excluded, column.f()))
					{
						result.Add(new EFg(column.f(), column.P()));
					}
					if (!hasKey)
					{
						object definition = columns.f(column.f());
						if (definition is ColumnDescription && (definition as ColumnDescription).af())
						{
							hasKey = true;
						}
					}
				}
			}
			if (!hasKey)
			{
				throw new ua("ReplicationException", "You must SELECT the primary key to replicate this table.");
			}
			if (selectAll)
			{
				for (int index = 0; index < columns.y(); index++)
				{
					ColumnDescription column = (ColumnDescription)columns.L(index);
					if (!ContainsColumn(excluded, column.P()))
					{
						result.Add(new EFg(column.P(), column.P()));
					}
				}
			}
			return result;
		}
	}
}
