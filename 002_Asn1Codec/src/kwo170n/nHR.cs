/*
 * Keeps named caches of query results in a local SQLite database. a(name) only looks a cache up,
 * while B(name) creates it on first use, both while holding the static registry's lock. state.W
 * maps normalized table names to nHg entries, state.J holds the SQLite connection, which is opened
 * lazily, and state.crq evicts expired tables. Dropping the last table closes the connection and
 * stops the timer.
 */
using System;
using System.Data;
using System.Threading;

namespace kwo170n {
	internal class nHR {
		private nHR() {
			// While state.Q is true, every fill takes its timeout from the connection's nHk.D().
			// m(seconds) switches to a fixed value instead.
			this.state.Q = true;
			this.timeout = -1;
			this.state.W = new nn<string, nHg>();
			this.state.crq = null;
			this.state.J = null;
			this.state.crq = new nHF(this);
		}

		public static nHR a(string name) {
			object obj = instances;
			Monitor.Enter(instances);
			nHR result;
			try {
				result = (instances.e(name) as nHR);
			} finally {
				Monitor.Exit(obj);
			}
			return result;
		}

		public void m(int seconds) {
			this.timeout = seconds;
			this.state.Q = false;
		}

		public static nHR B(string name) {
			object obj = instances;
			Monitor.Enter(instances);
			object result;
			try {
				if (instances.ContainsKey(name)) {
					result = instances.e(name) as nHR;
				} else {
					nHR cache = new nHR();
					instances.t(name, cache);
					result = cache;
				}
			} finally {
				Monitor.Exit(obj);
			}
			return (nHR)result;
		}

		public void X(string table) {
			try {
				// Drops go through Execute so they share the static lock with queries. Failures
				// are ignored.
				this.Execute(1, table);
			} catch (Exception ex) {
			}
		}

		public string[] Q() {
			ng<string> names = new ng<string>();
			a enumerator = (a)this.state.W.c();
			while (enumerator.l()) {
				names.Add((string)enumerator.A());
			}
			return names.p(typeof(string)) as string[];
		}

		public nHg D(string table) {
			return this.state.W.e(Http2ConnectionState.T<string>(table, 972, '\u03EB')) as nHg;
		}

		public IResultCursor C(nLX query) {
			return this.y(0, query);
		}

		public IResultCursor y(int mode, nLX query) {
			if (this.IsNotCacheable(query)) {
				return null;
			}
			object result = this.Execute(mode, query);
			if (result == null) {
				return null;
			}
			return (IResultCursor)result;
		}

		/// <summary>
		/// A query is refused when any selected column has a non-empty CloneableList&lt;ERj&gt; entry on the
		/// source table.
		/// </summary>
		private bool IsNotCacheable(nLX query) {
			ERE sourceTable = query.tY().a();
			// Sources that are not EFC are never refused.
			if (sourceTable as EFC != null) {
				object columnsObject = query.r().mS().g();
				string[] columns = columnsObject as string[];
				for (int i = 0; i < ((string[])columns).Length; i++) {
					string text = ((string[])columns)[i];
					object obj = (sourceTable as EFC).f(text, null);
					if (obj is CloneableList<ERj> && (obj as CloneableList<ERj>).v() > 0) {
						return true;
					}
				}
			}
			return false;
		}

		public bool E(string table) {
			return this.state.W.ContainsKey(Http2ConnectionState.T<string>(table, 870, '\u0301'));
		}

		private bool FillCache(int mode, nLX query, int timeoutSeconds) {
			if (this.state.J == null) {
				return false;
			}
			if (((EFX)query.tY()).a() == null) {
				return false;
			}
			bool result;
			try {
				this.state.J.B();
				object statement = query.tY();
				string table = (statement as EFX).a().nk().f();
				object schema = (statement as EFX).a().nk().v();
				object cacheStatement = null;
				object parameters = null;
				object cacheType;
				// Modes 2 and 3 cache the query's own statement with its parameters. Other modes
				// copy the whole source table; for example, schema dbo and table Orders give CACHE
				// WITH TRUNCATE SELECT * FROM [dbo].[Orders] when the prefix is kept.
				if (mode == 2 || mode == 3) {
					cacheStatement = EFX.m("CACHE " + nTw.P().qf((statement as EFX).Q()));
					parameters = query.tU();
				} else {
					cacheStatement = EFX.m(string.Concat(new string[] {
						"CACHE WITH TRUNCATE SELECT * FROM ",
						StringTools.jd(schema as string) ? "" : ("[" + (string)schema + "]."),
						"[",
						(string)table,
						"]"
					}));
				}
				object obj = null;
				int num;
				try {
					cacheType = query.r().mE();
					// Mode 3 goes through nHk.T and the others through nHk.s. The cursor is only
					// read for its affected-row count and is closed in the finally block, with
					// close errors ignored.
					if (mode != 3) {
						obj = (cacheType as nHk).s(null, this.state.J, (cacheStatement as EFX).FR(), parameters as StatementParameterList);
					} else {
						obj = (cacheType as nHk).T((string)null, this.state.J, (cacheStatement as EFX).FR(), parameters as StatementParameterList);
					}
					num = (obj as IResultCursor).GetRowsAffected();
				} finally {
					if (obj as IResultCursor != null) {
						try {
							(obj as IResultCursor).Close();
						} catch (Exception ex) {
						}
					}
				}
				// A fill that affected no rows leaves no entry. A positive count registers the
				// table with its timeout and makes sure the eviction timer is running.
				if (num <= 0) {
					this.DropTable(table);
					result = false;
				} else {
					this.AddEntry(table, timeoutSeconds);
					result = true;
				}
			} finally {
				try {
					this.state.J.O();
				} catch (Exception ex) {
				}
			}
			return result;
		}

		private void AddEntry(string table, int timeoutSeconds) {
			this.state.W.t(Http2ConnectionState.T<string>(table, 572, '\u021B'), new nHg(timeoutSeconds));
			this.state.crq.v();
		}

		private object Execute(int mode, object argument) {
			object result;
			// syncRoot is static, so drops and queries from every nHR instance run one at a time.
			lock (nHR.syncRoot) {
				int num = mode;
				if (num == 1) {
					string table = (string)argument;
					this.DropTable(table);
					result = null;
				} else {
					result = this.ExecuteQuery(mode, argument);
				}
			}
			return result;
		}

		private object ExecuteQuery(int mode, object argument) {
			nLX query = (nLX)argument;
			object statement = query.tY();
			IComparable table = (statement as EFX).a().E();
			object connection = query.r();
			if (!this.PrepareCache(query, mode)) {
				return null;
			}
			object result;
			try {
				try {
					this.state.J.B();
					// The statement is translated for SQLite and run against the cached copy. A
					// non-null row set from nHk.i is wrapped in an nau result.
					IComparable<string> sql = nTw.K("Sqlite").qf((statement as EFX).Q());
					IDisposable reader = this.state.J.f((string)sql, (CommandBehavior)query.tt(), query.tU());
					object rows = nHk.i(reader as IDataReader, (nvL)connection);
					nHO resultSet = new nHO((nvL)connection, reader as IDataReader, table as string);
					(statement as EFX).Q().WG(resultSet);
					if ((ng<IScriptItem>)rows != null) {
						result = new nau((ng<IScriptItem>)rows, (statement as EFX).Q(), connection as nvL, query);
						return result;
					}
				} catch (Exception ex) {
					// Any failure drops the cached table so that the next call refills it, and the
					// method returns null.
					this.DropTable(table as string);
				}
			} finally {
				if (this.state.J != null) {
					this.state.J.O();
				}
			}
			return null;
		}

		private void DropTable(string table) {
			if (this.state.J == null) {
				return;
			}
			if (this.state.W.ContainsKey(Http2ConnectionState.T<string>(table, 540, '\u023B'))) {
				try {
					// Embedded quotes are doubled; for example, the name my"tab becomes "my""tab".
					object sql = "DROP TABLE \"" + table.Replace("\"", "\"\"") + "\"";
					this.state.J.K(sql as string, (StatementParameterList)null);
				}
				catch (Exception ex) {
					// If the DROP fails, the whole cache is reset. The entry is removed either
					// way.
					this.Reset();
				}
				this.state.W.K(Http2ConnectionState.T<string>(table, 844, '\u036B'));
			}
			// With no tracked tables left, the connection is closed and the timer is stopped.
			if (this.state.W.K() <= 0) {
				this.Reset();
			}
		}

		private bool PrepareCache(nLX query, int mode) {
			ERE sourceTable = query.tY().a();
			nvL connection = query.r();
			nHk toBeCached = (nHk)connection.mE();
			int num;
			if (this.state.Q) {
				num = toBeCached.D();
			} else {
				num = this.timeout;
			}
			// Only mode 0 can reuse a cached table. A fresh entry returns true without refilling,
			// and a stale one is dropped first. The timeout checked is the current one, not the
			// one stored with the entry.
			if (mode == 0 && this.E((sourceTable as EFC).E())) {
				nHg sqlCacheEntry = this.D((sourceTable as EFC).E());
				if (!sqlCacheEntry.y(num)) {
					return true;
				}
				this.DropTable((sourceTable as EFC).E());
			}
			IComparable<string> location = connection.GetConnectionProperty("QueryCacheLocation");
			// Without a QueryCacheLocation property, the database lives in memory.
			if (location == null || ((string)location).Length < 1) {
				location = ":memory:";
			}
			try {
				if (this.state.J == null) {
					this.state.J = new nuT("Community.CsharpSqlite.SQLiteClient.SqliteConnection", "data source=file:" + (string)location);
					this.state.J.SetConnection(connection as nvL);
					this.state.J.B();
					this.state.J.R = (connection as nvL);
				}
			} catch (Exception ex) {
				this.Reset();
				throw ProviderMessages.T("ConnectionException", "Unable to establish a connection. The following drivers are supported with QueryCache: [{0}].", new object[] {
					"Community.CsharpSqlite.SQLiteClient.SqliteConnection"
				});
			}
			return this.FillCache(mode, query, num);
		}

		/// <summary>
		/// Closes J while ignoring errors, then forgets the connection, stops the eviction timer
		/// and clears every entry.
		/// </summary>
		private void Reset() {
			try {
				if (this.state.J != null) {
					this.state.J.E();
				}
			} catch (Exception ex) {
			}
			this.state.J = null;
			this.state.crq.S();
			this.state.W.Clear();
		}

		public const int t = 0;

		private const int Drop = 1;

		public const int P = 2;

		public const int U = 3;

		private static nn<string, nHR> instances = new nn<string, nHR>();

		private static object syncRoot = new object();

		private int timeout;

		private ZM.t state;
	}
}
