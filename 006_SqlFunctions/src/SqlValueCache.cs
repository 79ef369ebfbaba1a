/*
 * Caches SqlValue objects under a lower-cased "source->alias" key, so lookups ignore case. Find
 * and Store lock one static object shared by every instance. A null source is ignored: Find
 * returns null and Store does nothing.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class SqlValueCache : TypedHashtable<string, SqlValue>
	{
		private static object SyncRoot = new object ();
		/// <summary>
		/// For example, source "Orders" with alias "Total" gives "orders-&gt;total".
		/// </summary>
		private static string BuildKey (ColumnSource c) {
			string e = c.GetSourceName () + "->" + c.GetAlias ();
			string g = e.ToLower ();
			return g;
		}

		public SqlValue Find (ColumnSource c) {
			string e;
			SqlValue g;
			bool i = !(c == null);
			if (!i) {
				g = null;
			} else {
				e = SqlValueCache.BuildKey (c);
				object p;
				System.Threading.Monitor.Enter (p = SqlValueCache.SyncRoot);
				try {
					g = this.ContainsKey (e) ? this.Get (e) : null;
				} finally {
					System.Threading.Monitor.Exit (p);
				}

			}

			return g;
		}

		public void Store (ColumnSource c, SqlValue e) {
			string g;
			bool i = !(c == null);
			if (i) {
				g = SqlValueCache.BuildKey (c);
				object m;
				System.Threading.Monitor.Enter (m = SqlValueCache.SyncRoot);
				try {
					this.Replace (g, e);
				} finally {
					System.Threading.Monitor.Exit (m);
				}
			}
		}

		public bool HasEntries () {
			bool c = this.Size () > 0;
			return c;
		}

	}
}
