/*
 * Runs cache statements. Each statement either opens, commits or rolls back a named transaction,
 * renames a table, copies a source query's rows into the cache, or runs a delete pass. Each
 * transaction gets its own connection, kept in the static table ddj, so later executions that give
 * the same id reuse it until it is committed or rolled back. Bulk-transfer options are built once
 * into ddk from statement flags and connection options, and every Write call receives them. Source
 * rows can be wrapped in nLi, which passes each row through a transformer chain: nLu runs two
 * transformers in order, and nLZ rewrites column names. That chain may pass a row through, drop
 * it, or expand it into several rows.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Threading;

namespace kwo170n
{
	internal class nLM : nLX
	{
		/// <summary>
		/// These four names match the literal column names that CreateCacheResult writes into its
		/// one-row result.
		/// </summary>
		public const string ddh = "LAST_RECORD_MAX_TIME";

		public const string ddi = "AFFECTED_ROWS";

		public const string O = "LAST_ERROR_CODE";

		public const string V = "LAST_ERROR_MESSAGE";

		/// <summary>
		/// Holds the transformer set through E. GetTransformer may chain it in front of a column
		/// renamer.
		/// </summary>
		private FHa.alm transformerSlot = new FHa.alm();

		/// <summary>
		/// Shared by every instance. It maps the key that StringTools.Kr makes from a transaction
		/// id to the connection holding that transaction open. Every access in this class happens
		/// inside lock(ddj).
		/// </summary>
		public static nn<string, nvp> ddj = new nn<string, nvp>();

		/// <summary>
		/// Built once by InitializeCacheOptions. It is passed to every bulk Write and is also read
		/// by tq, AcquireLock and GetTransformer, so it must exist before any of them run.
		/// </summary>
		public niS ddk;

		public nLM()
		{
		}

		/// <summary>
		/// The same name is used for the column itself and for the bound info's f field.
		/// </summary>
		private static ERj CreateColumn(string name, int dataType, int size)
		{
			EFg column = new EFg(name);
			BoundColumnInfo columnInfo = new BoundColumnInfo(new ColumnDescription(name, dataType, size));
			columnInfo.f = name;
			column.K(columnInfo);
			return column;
		}

		/// <summary>
		/// Once M is set, tn does not open its own connection, and GetBulkTransfer and
		/// GetDataAccess return M ahead of dde.
		/// </summary>
		public void u(nvp dataAccess)
		{
			this.M = dataAccess;
		}

		public void E(nSk transformer)
		{
			transformerSlot.R = transformer;
		}

		/// <summary>
		/// InitializeCacheOptions runs after the base call. It does nothing if ddk already exists
		/// or A is null, so a second call keeps the first options.
		/// </summary>
		public override void xA(nvL connection, EFX query, int mode)
		{
			base.xA(connection, query, mode);
			this.InitializeCacheOptions();
		}

		/// <summary>
		/// Only the connection this class opened itself in tn (held in dde) is disconnected here.
		/// Transaction connections stay in ddj until they are committed or rolled back.
		/// </summary>
		public override void tW()
		{
			if (dde is nvp)
			{
				((nvp)(object)dde).Disconnect();
			}
			dde = null;
			base.tW();
		}

		/// <summary>
		/// A statement with no cache query passes only when ol or ox holds. Otherwise the query
		/// must be an EFC or an EFd. Then the batch size must be at least 1, so U = 0 fails with
		/// "[0]".
		/// </summary>
		protected internal override void tq()
		{
			if (R == null)
			{
				throw ProviderMessages.T("ExecutionException", "Invalid query [{0}].", new object[] { "<NULL>" });
			}
			if (R.FR() == null)
			{
				throw ProviderMessages.T("ExecutionException", "Invalid query [{0}].", new object[] { R.C() });
			}
			ERg statement = R.FR() as ERg;
			object cacheQuery = statement.nV();
			if (cacheQuery == null)
			{
				if (!statement.ol() && !statement.ox())
				{
					throw ProviderMessages.T("ExecutionException", "Invalid query [{0}].", new object[] { R.C() });
				}
				return;
			}
			if (!(cacheQuery is EFC) && !(cacheQuery is EFd))
			{
				throw ProviderMessages.T("ExecutionException", "Unsupported cache query: {0}", new object[] { nLX.m().qf((ERE)cacheQuery) });
			}
			if (ddk.U < 1)
			{
				string[] values = new string[1];
				values[0] = ConcatProxy.K<object, object>("", ddk.U, '͕', '̪');
				throw new Exception(StringTools.RO("Invalid batch size: [{0}].", values));
			}
			// dlz holds StringTools.jd of the statement's transaction id, so the transaction size
			// is checked only in that case. W = -1 passes; W = -2 throws.
			if (ddk.dlz && ddk.W < -1)
			{
				string[] values = new string[1];
				values[0] = ConcatProxy.K<object, object>("", ddk.W, '7', 'H');
				throw new Exception(StringTools.RO("Invalid transaction size: [{0}].", values));
			}
		}

		/// <summary>
		/// An ox statement needs no connection. When jd accepts the id, a connection is opened only
		/// if neither M nor dde already supplies one. Any other id must name a transaction that
		/// OpenTransaction has already stored in ddj.
		/// </summary>
		protected internal override void tn()
		{
			ERg statement = R.FR() as ERg;
			string transactionId = statement.nF();
			if (statement.ox())
			{
				return;
			}
			if (StringTools.jd(transactionId))
			{
				if (this.M == null && dde == null)
				{
					// This connection is owned by this instance; tW disconnects it and clears dde.
					nvp connection = A.N(true) as nvp;
					dde = (nuF)(object)connection;
					connection.Connect();
				}
			}
			else
			{
				this.M = FindTransaction(transactionId);
				if (this.M == null)
				{
					throw ProviderMessages.T("ExecutionException", "The transaction [{0}] does not exist.", new object[] { transactionId });
				}
			}
		}

		/// <summary>
		/// Branch order decides the case: transaction verbs and rename are tested before the cache
		/// query type, so the first matching flag wins. The lock is taken before dispatch and
		/// released in finally, even if a branch throws.
		/// </summary>
		protected internal override IResultCursor td()
		{
			// PrepareCacheTarget hands back the same statement it receives.
			ERg statement = PrepareCacheTarget(R.FR() as ERg);
			object cacheQuery = statement.nV();
			string transactionId = statement.nF();
			string lockId = this.AcquireLock();
			object result;
			try
			{
				if (statement.ns())
				{
					result = OpenTransaction(transactionId);
				}
				else if (statement.nh())
				{
					result = CommitTransaction(transactionId);
				}
				else if (statement.nM())
				{
					result = RollbackTransaction(transactionId);
				}
				else if (statement.ol())
				{
					result = RenameTable(statement.nk(), statement.nz());
				}
				else if (cacheQuery is EFC)
				{
					result = WriteToCache();
				}
				else if (cacheQuery is EFd)
				{
					result = this.T();
				}
				else
				{
					throw ProviderMessages.T("CacheStatement", "Unsupported cache query: {0}", new object[] { nLX.m().qf(statement.nV()) });
				}
			}
			finally
			{
				ReleaseLock(lockId);
			}
			return result as IResultCursor;
		}

		/// <summary>
		/// Counts the result rows with nLj.vn. It logs the count when a statement was parsed;
		/// otherwise, in offline mode, it passes the count to nLj.v. The cursor returned by the
		/// base call is then recorded in an nju history entry through A.PM.
		/// </summary>
		protected internal override IResultCursor tl(IResultCursor C)
		{
			long count = nLj.vn(C);
			if (R.FR() != null)
			{
				A.et(ProviderLogMessages.E("Cache: {0} rows inserted or updated.", new object[] { count }), 1);
			}
			else if (A.m("offline", false))
			{
				nLj.v(A, R, F, count, b);
			}
			C = base.tl(C);
			nju history = new nju(A, this.g(), R);
			history.D(C);
			A.PM(history);
			return C;
		}

		/// <summary>
		/// Maps statement flags and connection options onto ddk. M becomes 3 for EFC, 4 for EFd and
		/// 0 otherwise, but stays at its default when no() holds.
		/// </summary>
		private void InitializeCacheOptions()
		{
			if (ddk != null || A == null)
			{
				return;
			}
			niL options = (niL)(object)A.BF();
			ERg statement = R.FR() as ERg;
			if (statement == null)
			{
				// A missing statement is replaced by an empty ERg, so the flag reads below still
				// run.
				statement = new ERg((njv)null);
			}
			object cacheQuery = statement.nV();
			ddk = new niS();
			if (!statement.no())
			{
				if (cacheQuery is EFC)
				{
					ddk.M = 3;
				}
				else if (cacheQuery is EFd)
				{
					ddk.M = 4;
				}
				else
				{
					ddk.M = 0;
				}
			}
			// Example: nG false, dmd true and b true gives K = 58 | 1 = 59.
			if (!statement.nG() && options.dmd)
			{
				ddk.K = 58;
			}
			else
			{
				ddk.K = 0;
			}
			if (statement.nn() || options.b)
			{
				ddk.K |= 1;
			}
			ddk.I = 0;
			if (statement.np() || options.dmo)
			{
				ddk.I |= 1;
			}
			if (options.j)
			{
				ddk.I |= 2;
			}
			if (options.dmi)
			{
				ddk.I |= 4;
			}
			// When both R and dml are set, R wins and dlt becomes 1.
			if (options.R)
			{
				ddk.dlt = 1;
			}
			else if (options.dml)
			{
				ddk.dlt = 2;
			}
			else
			{
				ddk.dlt = 0;
			}
			ddk.Y = statement.nj() || options.U;
			ddk.v = false;
			ddk.U = options.dme;
			ddk.W = options.dmm;
			ddk.dlu = options.dmf;
			ddk.dlv = null;
			ddk.dlx = !options.D;
			ddk.dly = options.T;
			ddk.dlz = StringTools.jd(statement.nF());
		}

		/// <summary>
		/// Builds an Edv from the cachecatalog and cacheschema connection properties with E(7) and
		/// a query wrapping the statement, then returns the input statement unchanged.
		/// </summary>
		private ERg PrepareCacheTarget(ERg statement)
		{
			Edv target = new Edv();
			target.O(A.GetConnectionProperty("cachecatalog"));
			target.v(A.GetConnectionProperty("cacheschema"));
			target.E(7);
			EFX query = new EFX((string)null, (ERE)statement, EgZ.U);
			target.O(query);
			return statement;
		}

		/// <summary>
		/// The id is keyed through Kr so that commit and rollback find the same entry. The check,
		/// connect, BeginTransaction and store all happen inside one lock, so two concurrent opens
		/// of the same id cannot both succeed; the second one throws "already open".
		/// </summary>
		private IResultCursor OpenTransaction(string transactionId)
		{
			if (StringTools.jd(transactionId))
			{
				throw ProviderMessages.T("ExecutionException", "Transaction Id was missing.", new object[0]);
			}
			lock (ddj)
			{
				string key = StringTools.Kr(transactionId);
				if (OrdinalKeyList.b<object, Hashtable>(ddj, key, 951, 'γ'))
				{
					throw ProviderMessages.T("ExecutionException", "Transaction [{0}] is already open.", new object[] { transactionId });
				}
				nvp connection = A.N(true) as nvp;
				connection.Connect();
				connection.BeginTransaction();
				ddj.t(key, connection);
			}
			if (h != null)
			{
				h.xx(3, "", RvB.J<string, string, string>("The transaction '", transactionId, "' is opened.", 'Ȩ', 542));
			}
			object result = new nBB(0);
			return result as IResultCursor;
		}

		/// <summary>
		/// Looks up, commits, disconnects and removes the entry under the lock. If
		/// CommitTransaction throws, the entry stays in ddj and the connection stays connected.
		/// </summary>
		private IResultCursor CommitTransaction(string transactionId)
		{
			if (StringTools.jd(transactionId))
			{
				throw ProviderMessages.T("ExecutionException", "Transaction Id was missing.", new object[0]);
			}
			lock (ddj)
			{
				string key = StringTools.Kr(transactionId);
				object connection;
				if (OrdinalKeyList.b<object, Hashtable>(ddj, key, 907, 'Ώ'))
				{
					connection = ddj.e(key);
				}
				else
				{
					throw ProviderMessages.T("ExecutionException", "The transaction [{0}] does not exist.", new object[] { transactionId });
				}
				((nvp)connection).CommitTransaction();
				((nvp)connection).Disconnect();
				ddj.K(key);
			}
			if (h != null)
			{
				h.xx(3, "", RvB.J<string, string, string>("The transaction '", transactionId, "' is committed.", '̟', 809));
			}
			object result = new nBB(0);
			return result as IResultCursor;
		}

		/// <summary>
		/// Works like CommitTransaction but rolls back; a throwing rollback likewise leaves the
		/// entry in ddj.
		/// </summary>
		private IResultCursor RollbackTransaction(string transactionId)
		{
			if (StringTools.jd(transactionId))
			{
				throw ProviderMessages.T("ExecutionException", "Transaction Id was missing.", new object[0]);
			}
			lock (ddj)
			{
				string key = StringTools.Kr(transactionId);
				object connection;
				if (OrdinalKeyList.b<object, Hashtable>(ddj, key, 251, 'ÿ'))
				{
					connection = ddj.e(key);
				}
				else
				{
					throw ProviderMessages.T("ExecutionException", "The transaction [{0}] does not exist.", new object[] { transactionId });
				}
				((nvp)connection).RollbackTransaction();
				((nvp)connection).Disconnect();
				ddj.K(key);
			}
			if (h != null)
			{
				h.xx(3, "", RvB.J<string, string, string>("The transaction '", transactionId, "' is rollbacked.", '̖', 800));
			}
			object result = new nBB(0);
			return result as IResultCursor;
		}

		/// <summary>
		/// The new name is bracketed with each "]" doubled, so "a]b" becomes "[a]]b]". The
		/// statement runs through GetDataAccess, is logged before and after, and any error is
		/// logged and rethrown.
		/// </summary>
		private IResultCursor RenameTable(StatementTable table, string newName)
		{
			bool valid = table != null && !StringTools.jd(table.f()) && !StringTools.jd(newName);
			if (!valid)
			{
				throw new Exception("Lack of the original table name or the new rename table for renaming table.");
			}
			EF sql = new EF();
			sql.l("ALTER TABLE ").l(table.J('[', ']')).l(" ");
			sql.l("RENAME TO [").l(newName.Replace("]", "]]")).l("]");
			ESa query = new ESa(EFX.m(nXk.Y<object>(sql, 514, 'ɏ')), 1);
			if (h != null)
			{
				h.xx(4, "", RvB.J<string, string, string>("Executing SQL: '", query.y().C(), "'.", 'č', 315));
			}
			object result;
			try
			{
				object rows = this.GetDataAccess().ExecuteQuery(query, new StatementParameterList(), 0);
				if (h != null)
				{
					h.xx(3, "", RvB.J<string, string, string>("Executed SQL: '", query.y().C(), "'.", 'ɚ', 620));
				}
				result = rows as IResultCursor;
			}
			catch (Exception ex)
			{
				if (h != null)
				{
					h.xx(1, "", "Error: " + StringTools.FK(ex));
				}
				throw;
			}
			return result as IResultCursor;
		}

		/// <summary>
		/// Parses the SQL against A into a command, and the result is assumed to be an nLX. An naZ
		/// also gets Q(1). The mode is applied before tA runs with the parameters.
		/// </summary>
		private IResultCursor ExecuteSourceQuery(string sql, StatementParameterList parameters, int mode)
		{
			IObjectTreeNode command = new nLT().lV(A, 1, sql);
			nLX statement = command as nLX;
			if (statement is naZ)
			{
				((naZ)statement).Q(1);
			}
			statement.v(mode);
			object result = statement.tA(parameters);
			return result as IResultCursor;
		}

		/// <summary>
		/// Turns the EFC cache query into source SQL with nTw, runs it, optionally wraps the rows
		/// in nLi, and bulk-writes them to the statement's table with ddk. The one-row summary
		/// result comes from CreateCacheResult.
		/// </summary>
		private IResultCursor WriteToCache()
		{
			nuF transfer = GetBulkTransfer();
			ERg statement = R.FR() as ERg;
			object cacheQuery = statement.nV();
			int mode = F;
			// The source mode is normally F, but becomes 2 whenever ddk.M is 1 or less; with M =
			// 0, mode is 2.
			if (ddk.M <= 1)
			{
				mode = 2;
			}
			nTw builder = (nTw)nTw.P();
			builder.xw(A.mp());
			builder.S((EFC)cacheQuery);
			string sql = (string)(object)builder.L();
			object source = ExecuteSourceQuery(sql, l, mode);
			nSk transformer = GetTransformer();
			if (transformer != null)
			{
				EFX target = new EFX(sql, (ERE)cacheQuery, EgZ.y);
				source = new nLi(transformer, target, (IResultCursor)source);
			}
			object result;
			try
			{
				object summary = transfer.Write(source as IResultCursor, statement.nk(), ddk);
				result = CreateCacheResult((nid)summary, A);
			}
			catch (Exception ex)
			{
				if (h != null)
				{
					h.xx(0, "", TwoPartConcatProxy.B<string, string>("Cache failed: ", StringTools.FK(ex), '\u0092', 130));
				}
				throw;
			}
			finally
			{
				// Close errors are swallowed so they cannot replace an exception thrown by Write.
				try
				{
					if (source as IResultCursor != null)
					{
						((IResultCursor)source).Close();
					}
				}
				catch (Exception)
				{
				}
			}
			return (IResultCursor)result;
		}

		/// <summary>
		/// Delete pass. When the target table has no columns, or the column lookup throws, it
		/// returns nBB(0) without running a source query. Otherwise the EFd query's rows go to
		/// Write with ddk, without any transformer, and the result is an nBB of the summary's R
		/// count.
		/// </summary>
		public IResultCursor T()
		{
			ERg statement = R.FR() as ERg;
			object result;
			try
			{
				StatementTable table = statement.nk();
				object columns = this.GetDataAccess().GetColumns(table.y(), table.v(), table.f());
				if (!(columns is ColumnDescription[]) || ((ColumnDescription[])columns).Length < 1)
				{
					result = new nBB(0);
					return result as IResultCursor;
				}
			}
			catch (Exception)
			{
				result = new nBB(0);
				return result as IResultCursor;
			}
			nuF transfer = GetBulkTransfer();
			object deleteQuery = statement.nV();
			nTw builder = (nTw)nTw.P();
			builder.xw(A.mp());
			builder.S((EFd)deleteQuery);
			string sql = (string)(object)builder.L();
			object source = ExecuteSourceQuery(sql, l, F);
			try
			{
				object summary = transfer.Write((IResultCursor)source, statement.nk(), ddk);
				result = new nBB(((nid)summary).R);
			}
			catch (Exception ex)
			{
				if (h != null)
				{
					h.xx(0, "", TwoPartConcatProxy.B<string, string>("Delete from Cache failed: ", StringTools.FK(ex), 'y', 105));
				}
				throw;
			}
			finally
			{
				try
				{
					if ((IResultCursor)source != null)
					{
						((IResultCursor)source).Close();
					}
				}
				catch (Exception)
				{
				}
			}
			return result as IResultCursor;
		}

		/// <summary>
		/// A lock is taken only when StringTools.jd accepts ddk.dlv. InitializeCacheOptions sets
		/// dlv to null, so the outcome depends on jd(null). ReleaseLock releases only ids that jd
		/// rejects, pairing with this method.
		/// </summary>
		private string AcquireLock()
		{
			string lockId = null;
			if (StringTools.jd(ddk.dlv))
			{
				lockId = (string)(object)nQY.C(this, EHa.y());
				nQY.N(lockId, true);
			}
			return lockId;
		}

		private void ReleaseLock(string lockId)
		{
			if (!StringTools.jd(lockId))
			{
				nQY.y(lockId);
			}
		}

		/// <summary>
		/// When M is set but is not an nuF, this throws instead of falling back to dde.
		/// </summary>
		private nuF GetBulkTransfer()
		{
			if (this.M != null)
			{
				nuF transfer = (object)this.M as nuF;
				if (transfer != null)
				{
					return transfer;
				}
				throw new Exception("Unable to cast the DataContext to IBulkTransfer.");
			}
			if (dde == null)
			{
				throw new Exception("Unable to cast the DataContext to IBulkTransfer.");
			}
			return dde;
		}

		/// <summary>
		/// M is returned as an nvp; without M, dde must itself be an nvp or this throws.
		/// </summary>
		private nvp GetDataAccess()
		{
			object result;
			if (this.M != null)
			{
				result = this.M;
			}
			else
			{
				if (!(dde is nvp))
				{
					throw new Exception("Unable to cast the Transfer to IDataAccess.");
				}
				result = dde;
			}
			return result as nvp;
		}

		/// <summary>
		/// Returns null both when jd accepts the id and when ddj has no entry for its Kr key.
		/// </summary>
		private nvp FindTransaction(string transactionId)
		{
			if (!StringTools.jd(transactionId))
			{
				string key = StringTools.Kr(transactionId);
				lock (ddj)
				{
					if (OrdinalKeyList.b<object, Hashtable>(ddj, key, 79, 'K'))
					{
						object result = ddj.e(key);
						return result as nvp;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// A renamer nLZ is added when dly is positive or dlx is set; the user transformer runs
		/// first in the nLu pair. Example: no user transformer and dly = 30 gives just nLZ(30,
		/// dlx).
		/// </summary>
		private nSk GetTransformer()
		{
			nSk transformer = transformerSlot.R;
			if (ddk.dly > 0 || ddk.dlx)
			{
				nSk renamer = new nLZ(ddk.dly, ddk.dlx);
				transformer = (transformer == null) ? renamer : new nLu(transformer, renamer);
			}
			return transformer;
		}

		/// <summary>
		/// Always produces exactly one row under four columns. The error columns are filled only
		/// when summary.Q is non-null, with the code left as an empty string.
		/// </summary>
		private static nau CreateCacheResult(nid summary, nvL connection)
		{
			object metadata = new EFZ((njv)null);
			CloneableList<ERj> columns = new CloneableList<ERj>();
			columns.Add(CreateColumn("LAST_RECORD_MAX_TIME", 6, 0));
			columns.Add(CreateColumn("AFFECTED_ROWS", 11, 0));
			columns.Add(CreateColumn("LAST_ERROR_CODE", 16, 50));
			columns.Add(CreateColumn("LAST_ERROR_MESSAGE", 16, 2000));
			(metadata as ERE).Wd(columns);
			ng<IScriptItem> rows = new ng<IScriptItem>();
			object row = nBk.y();
			(row as IScriptItem).xz("LAST_RECORD_MAX_TIME", (summary.K == null) ? null : summary.K.lv(""));
			(row as IScriptItem).xz("AFFECTED_ROWS", ConcatProxy.K<object, object>("", summary.R, 'Ǿ', 'Ɓ'));
			if (summary.Q != null)
			{
				(row as IScriptItem).xz("LAST_ERROR_CODE", "");
				(row as IScriptItem).xz("LAST_ERROR_MESSAGE", StringTools.FK(summary.Q));
			}
			rows.Add(row as IScriptItem);
			object result = new nau(rows, metadata as ERE, connection, (nLX)null);
			return result as nau;
		}
	}
}
namespace kwo170n
{
	/// <summary>
	/// A forward-only cursor over reader that runs each source row through transformer. Previous
	/// and Absolute always return false.
	/// </summary>
	internal sealed class nLi : IResultCursor
	{
		private EFX target;

		private nSk transformer;

		/// <summary>
		/// One event-args object is reused for every row, and ReadValues refills and returns the
		/// same rowValues array on each call.
		/// </summary>
		private RowTransformEventArgs buffer;

		private object[] rowValues;

		/// <summary>
		/// Position inside cursor.x, which holds the rows a transformer expanded from one source
		/// row.
		/// </summary>
		private int pendingIndex;

		private RowValues currentRow;

		private EMB.t cursor = new EMB.t();

		public nLi(nSk transformer, EFX target, IResultCursor reader)
		{
			this.target = target;
			this.transformer = transformer;
			this.cursor.T = reader;
			this.buffer = new RowTransformEventArgs(this.target, this.cursor.T.GetMetadata());
			this.rowValues = new object[this.cursor.T.GetMetadata().Length];
		}

		public bool Previous()
		{
			return false;
		}

		/// <summary>
		/// Pending expanded rows are served first. After that, source rows are read: S null returns
		/// the row itself, empty S drops it, and non-empty S returns its first row. Example: an S
		/// of 3 rows returns [0] now and [1], [2] on the next calls. The call after that clears x,
		/// sets the index to -1 and reads the source again.
		/// </summary>
		public bool Next()
		{
			this.currentRow = null;
			if (cursor.x != null)
			{
				this.pendingIndex = this.pendingIndex + 1;
				if (this.pendingIndex < cursor.x.Length)
				{
					this.currentRow = cursor.x[this.pendingIndex];
					return true;
				}
				cursor.x = null;
				this.pendingIndex = -1;
			}
			while (cursor.T.Next())
			{
				if (this.buffer.i == null)
				{
					this.buffer.i = new RowValues(this.ReadValues());
				}
				else
				{
					this.buffer.i.l = this.ReadValues();
				}
				this.transformer.kk(this.buffer);
				if (this.buffer.S == null)
				{
					this.currentRow = this.buffer.i;
					return true;
				}
				if (this.buffer.S.Length == 0)
				{
					continue;
				}
				object rows = this.buffer.S;
				cursor.x = (RowValues[])rows;
				this.pendingIndex = 0;
				this.currentRow = cursor.x[0];
				return true;
			}
			return false;
		}

		public bool Absolute(int position)
		{
			return false;
		}

		public void Close()
		{
			cursor.T.Close();
		}

		/// <summary>
		/// Computed once and cached in cursor.B. Uses the transformer's kY output in buffer.b when
		/// present, otherwise the source metadata.
		/// </summary>
		public ColumnDescription[] GetMetadata()
		{
			if (cursor.B == null)
			{
				this.transformer.kY(this.buffer);
				object metadata = (this.buffer.b == null) ? cursor.T.GetMetadata() : this.buffer.b;
				cursor.B = metadata as ColumnDescription[];
			}
			return cursor.B;
		}

		public object GetValue(int index)
		{
			return currentRow.l[index];
		}

		public object GetValue(int row, int column)
		{
			throw new Exception("Not support in transform.");
		}

		/// <summary>
		/// Returns 0 if building the metadata throws.
		/// </summary>
		public int GetColumnCount()
		{
			try
			{
				return this.GetMetadata().Length;
			}
			catch (Exception)
			{
				return 0;
			}
		}

		public int GetRowsAffected()
		{
			return cursor.T.GetRowsAffected();
		}

		public void AddNextPageWatcher(IPageWatcher watcher)
		{
		}

		/// <summary>
		/// The column count is fixed at construction from the source metadata, not from transformed
		/// metadata.
		/// </summary>
		private object[] ReadValues()
		{
			int count = this.rowValues.Length;
			for (int index = 0; index < count; index++)
			{
				this.rowValues[index] = cursor.T.GetValue(index);
			}
			return this.rowValues;
		}

		internal sealed class M
		{
			internal FEa i;

			internal GrowableByteBuffer w;

			internal int j;

			internal GrowableByteBuffer D;

			internal GrowableByteBuffer U;

			internal bool O;

			internal int b;

			internal M()
			{
			}
		}

		[StructLayout(LayoutKind.Auto)]
		internal struct t
		{
			internal GrowableByteBuffer K;

			internal byte[] H;

			internal int c;

			internal FEC Y;
		}
	}
	internal sealed partial class nLu : nSk
	{
		/// <summary>
		/// Holds exactly two transformers, which run in the order given.
		/// </summary>
		public nLu(nSk first, nSk second)
		{
			w.R = new ng<nSk>();
			w.R.Add(first);
			w.R.Add(second);
		}

		/// <summary>
		/// Each transformer sees the columns left by the one before it. metadata.b ends as the last
		/// non-null b set by any step, or null if none set one. Example: when only the second step
		/// renames, b is the second step's output.
		/// </summary>
		public void kY(RowTransformEventArgs metadata)
		{
			if (w.R == null)
			{
				return;
			}
			if (w.R.h() <= 0)
			{
				return;
			}
			ColumnDescription[] columns = null;
			RowTransformEventArgs current = new RowTransformEventArgs(metadata.F, metadata.E);
			nS<nSk> enumerator = (nS<nSk>)(object)w.R.x();
			try
			{
				while (enumerator.MoveNext())
				{
					nSk item = enumerator.i;
					item.kY(current);
					if (current.b != null)
					{
						columns = current.b;
						current = new RowTransformEventArgs(metadata.F, columns);
					}
					else
					{
						current = new RowTransformEventArgs(metadata.F, current.E);
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			metadata.b = columns;
		}

		/// <summary>
		/// Both transformers act on the same row arguments in sequence.
		/// </summary>
		public void kk(RowTransformEventArgs row)
		{
			if (w.R == null)
			{
				return;
			}
			for (int i = 0; i < w.R.h(); i++)
			{
				w.R.Get(i).kk(row);
			}
		}

		internal sealed class x
		{
			internal p ddn;

			internal int y;

			internal long k;

			internal ELZ F;

			internal Thread s;

			internal bool P;

			internal x()
			{
			}
		}

		internal sealed class y
		{
			internal int T;

			internal string B;

			internal string x;

			internal int L;

			internal ObjectVector d;

			internal string u;

			internal y()
			{
			}
		}
	}
	internal sealed class nLZ : nSk
	{
		private int maxNameLength;

		private CH.w settings = new CH.w();

		public nLZ(int maxNameLength, bool enabled)
		{
			this.maxNameLength = maxNameLength;
			this.settings.o = enabled;
		}

		/// <summary>
		/// When active, copies every column description but swaps in the name chosen by nHQ.S. The
		/// name source is r(), or P() when r() is null. Each chosen name is added to usedNames, so
		/// later calls see earlier choices. When inactive, E is passed through as b.
		/// </summary>
		public void kY(RowTransformEventArgs metadata)
		{
			if (this.maxNameLength > 0 || this.settings.o)
			{
				int count = metadata.E.Length;
				metadata.b = new ColumnDescription[count];
				nn<string, string> usedNames = new nn<string, string>();
				StatementTable table = new StatementTable("");
				for (int index = 0; index < count; index++)
				{
					ColumnDescription column = (ColumnDescription)metadata.E[index];
					string name = (column.r() == null) ? column.P() : column.r();
					string newName = (string)(object)nHQ.S(usedNames, table, name, this.maxNameLength, this.settings.o);
					metadata.b[index] = new ColumnDescription(column.a(), column.L(), column.i(), column.f(), column.v(), column.y(), column.P(), newName, column.m(), column.Q(), column.O(), column.X(), column.ab(), column.aa(), column.aL(), column.ah(), column.ai(), column.aW(), column.af(), column.av(), column.ae(), column.ay(), column.an());
					usedNames.t(FL.t<string, string, string, string>(table.L(), "[", StringTools.Kb(newName), "]", 696, 'ˬ'), newName);
				}
			}
			else
			{
				metadata.b = metadata.E;
			}
		}

		/// <summary>
		/// Does nothing, so only metadata names change and row values pass through as they are.
		/// </summary>
		public void kk(RowTransformEventArgs row)
		{
		}
	}
}
