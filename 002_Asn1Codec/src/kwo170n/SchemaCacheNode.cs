/*
 * Keeps two table caches and one procedure cache, each with a load stamp in cacheState and a state
 * of 1, 2 or 3. A loader (Q, i or the array overload of L) stamps the time, stores the items and
 * notes a requested name that was not found in a separate missing-name map. The matching setter
 * (B, L(string) or u) sets the state to 3 for a null name and to 2 otherwise. Lookups (J, v and O)
 * use all of these. They return null when the stamp has expired or the answer is not known, an
 * empty list for a name recorded as missing, and the stored items otherwise.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace kwo170n
{
	/// <summary>
	/// Holds three independent timed caches, each keyed by the value returned from ResultColumn.F on the
	/// item name, with its own load time and completeness state.
	/// </summary>
	internal sealed class SchemaCacheNode : MetadataCacheNode
	{
		private int secondState;

		private int thirdState;

		public nn<string, TableDescription> j;

		public nn<string, TableDescription> t;

		public nn<string, ProcedureDescription> o;

		/// <summary>
		/// Holds the first cache's state in T, the three load stamps (B for j, x for t, L for o)
		/// and the missing-name map d of the procedure cache.
		/// </summary>
		private EX.G cacheState;

		public SchemaCacheNode(SchemaDescription metadata, IConnectionInfo settings) : base(settings)
		{
			this.cacheState = new EX.G();
			// Stamps start at zero, not negative; IsExpired exempts only negative stamps, so zero
			// stamps are still measured against the timeout.
			this.cacheState.B = 0L;
			this.cacheState.x = 0L;
			this.cacheState.L = 0L;
			base.j = metadata;
			if (metadata.r() == null)
			{
				// With no name from the metadata, the name from metadataConnection.GetSchemaName() is used
				// instead.
				base.T = ResultColumn.F<string>(metadataConnection.GetSchemaName(), 46, '\u0013');
			}
			else
			{
				base.T = ResultColumn.F<string>(metadata.r(), 52, '\t');
			}
			// State 1 means no load has been marked yet, so lookups answer null for a null name
			// and for any name neither stored nor recorded missing.
			this.cacheState.T = 1;
			this.secondState = 1;
			this.thirdState = 1;
			this.j = new nn<string, TableDescription>();
			this.t = new nn<string, TableDescription>();
			this.o = new nn<string, ProcedureDescription>();
			// These are the missing-name maps: base.e for j, K for t, and cacheState.d (below) for
			// o.
			base.e = new nn<string, string>();
			this.K = new nn<string, string>();
			this.cacheState.d = new nn<string, string>();
		}

		public void T(int timeout)
		{
			// Only an expired cache is touched; its state goes back to 1, so a null-name listing
			// returns null until B marks it complete again.
			if (this.IsExpired(this.cacheState.B, timeout))
			{
				this.cacheState.T = 1;
				FLS.K<Hashtable>(this.j, 708, 691);
				this.cacheState.T = 1;
			}
			if (this.IsExpired(this.cacheState.x, timeout))
			{
				this.secondState = 1;
				FLS.K<Hashtable>(this.t, 71, 48);
				this.secondState = 1;
			}
			if (this.IsExpired(this.cacheState.L, timeout))
			{
				this.thirdState = 1;
				FLS.K<Hashtable>(this.o, 454, 433);
				this.thirdState = 1;
			}
		}

		public SchemaDescription T()
		{
			return base.j;
		}

		public void B(string name)
		{
			// 3 marks j as holding the full list, which J needs before it lists everything or
			// reports an unknown name absent; 2 marks a load for one name.
			this.cacheState.T = (name == null) ? 3 : 2;
		}

		public void Q(string name, TableDescription[] items)
		{
			this.cacheState.B = E.T();
			int index = 0;
			while (index < items.Length)
			{
				string key = ResultColumn.F<string>(items[index].C(), 251, '\u00C6');
				// An existing key is removed before the add, so the newer item ends up stored
				// under that key.
				if (OrdinalKeyList.b<object, Hashtable>(this.j, key, 528, '\u0214'))
				{
					this.j.K(key);
					this.j.t(key, items[index]);
				}
				else
				{
					this.j.t(key, items[index]);
				}
				index++;
			}
			// A requested name whose key is still absent after the load is stored in base.e so J
			// can answer it with an empty list; a name now present is removed from base.e by its
			// ToUpper form.
			if (name != null)
			{
				if (!OrdinalKeyList.b<object, Hashtable>(this.j, ResultColumn.F<string>(name, 188, '\u0081'), 95, '['))
				{
					base.e.t(ResultColumn.F<string>(name, 755, '\u02CE'), name);
				}
				else
				{
					base.e.K(name.ToUpper());
				}
			}
		}

		public ng<TableDescription> J(string name, int timeout)
		{
			// Expiry is checked first, so an expired cache returns null whatever its state.
			if (this.IsExpired(this.cacheState.B, timeout))
			{
				return null;
			}
			if (name == null)
			{
				// Listing everything is allowed only after B(null) has marked the load complete.
				if (this.cacheState.T != 3)
				{
					return null;
				}
				a enumerator = (a)this.j.c();
				ng<TableDescription> list = new ng<TableDescription>();
				while (enumerator.l())
				{
					string key = (string)enumerator.A();
					list.Add(this.j.e(key));
				}
				return list;
			}
			else
			{
				name = ResultColumn.F<string>(name, 154, '\u00A7');
				// Example: after Q("X", items) with no item keyed like X, base.e holds X's key,
				// and J("X", timeout) returns an empty list rather than null until the stamp
				// expires.
				if (OrdinalKeyList.b<object, Hashtable>(base.e, name, 487, '\u01E3'))
				{
					return new ng<TableDescription>();
				}
				if (OrdinalKeyList.b<object, Hashtable>(this.j, name, 282, '\u011E'))
				{
					ng<TableDescription> list = new ng<TableDescription>();
					list.Add(this.j.e(name));
					return list;
				}
				// A name neither stored nor known missing is reported absent only when the cache
				// is complete; otherwise the caller gets null.
				if (this.cacheState.T != 3)
				{
					return null;
				}
				return new ng<TableDescription>();
			}
		}

		public void L(string name)
		{
			this.secondState = ((name == null) ? 3 : 2);
		}

		public void i(string name, TableDescription[] items)
		{
			// Same scheme as Q, for map t with stamp x and missing-name map K.
			this.cacheState.x = E.T();
			int index = 0;
			while (index < items.Length)
			{
				string key = ResultColumn.F<string>(items[index].C(), 245, '\u00C8');
				if (OrdinalKeyList.b<object, Hashtable>(this.t, key, 241, '\u00F5'))
				{
					this.t.K(key);
					this.t.t(key, items[index]);
				}
				else
				{
					this.t.t(key, items[index]);
				}
				index++;
			}
			if (name != null)
			{
				if (!OrdinalKeyList.b<object, Hashtable>(this.t, ResultColumn.F<string>(name, 938, '\u0397'), 463, '\u01CB'))
				{
					this.K.t(ResultColumn.F<string>(name, 681, '\u0294'), name);
				}
				else
				{
					this.K.K(name.ToUpper());
				}
			}
		}

		public ng<TableDescription> v(string name, int timeout)
		{
			// Same rules as J, reading t, K, stamp x and secondState.
			if (this.IsExpired(this.cacheState.x, timeout))
			{
				return null;
			}
			if (name == null)
			{
				if (this.secondState != 3)
				{
					return null;
				}
				a enumerator = (a)this.t.c();
				ng<TableDescription> list = new ng<TableDescription>();
				while (enumerator.l())
				{
					string key = (string)enumerator.A();
					list.Add(this.t.e(key));
				}
				return list;
			}
			else
			{
				name = ResultColumn.F<string>(name, 738, '\u02DF');
				if (OrdinalKeyList.b<object, Hashtable>(this.K, name, 935, '\u03A3'))
				{
					return new ng<TableDescription>();
				}
				if (OrdinalKeyList.b<object, Hashtable>(this.t, name, 579, '\u0247'))
				{
					ng<TableDescription> list = new ng<TableDescription>();
					list.Add(this.t.e(name));
					return list;
				}
				if (this.secondState != 3)
				{
					return null;
				}
				return new ng<TableDescription>();
			}
		}

		public void u(string name)
		{
			this.thirdState = ((name == null) ? 3 : 2);
		}

		public void L(string name, ProcedureDescription[] items)
		{
			// Same scheme as Q, for procedures in o with stamp L and missing-name map
			// cacheState.d.
			this.cacheState.L = E.T();
			int index = 0;
			while (index < items.Length)
			{
				string key = ResultColumn.F<string>(items[index].B(), 882, '\u034F');
				if (OrdinalKeyList.b<object, Hashtable>(this.o, key, 385, '\u0185'))
				{
					this.o.K(key);
					this.o.t(key, items[index]);
				}
				else
				{
					this.o.t(key, items[index]);
				}
				index++;
			}
			if (name != null)
			{
				if (!OrdinalKeyList.b<object, Hashtable>(this.o, ResultColumn.F<string>(name, 122, 'G'), 357, '\u0161'))
				{
					this.cacheState.d.t(ResultColumn.F<string>(name, 454, '\u01FB'), name);
				}
				else
				{
					this.cacheState.d.K(name.ToUpper());
				}
			}
		}

		public ng<ProcedureDescription> O(string name, int timeout)
		{
			// Same rules as J, reading o, cacheState.d, stamp L and thirdState.
			if (this.IsExpired(this.cacheState.L, timeout))
			{
				return null;
			}
			if (name == null)
			{
				if (this.thirdState != 3)
				{
					return null;
				}
				a enumerator = (a)this.o.c();
				ng<ProcedureDescription> list = new ng<ProcedureDescription>();
				while (enumerator.l())
				{
					string key = (string)enumerator.A();
					list.Add(this.o.e(key));
				}
				return list;
			}
			else
			{
				name = ResultColumn.F<string>(name, 792, '\u0325');
				if (OrdinalKeyList.b<object, Hashtable>(this.cacheState.d, name, 824, '\u033C'))
				{
					return new ng<ProcedureDescription>();
				}
				if (OrdinalKeyList.b<object, Hashtable>(this.o, name, 56, '<'))
				{
					ng<ProcedureDescription> list = new ng<ProcedureDescription>();
					list.Add(this.o.e(name));
					return list;
				}
				if (this.thirdState != 3)
				{
					return null;
				}
				return new ng<ProcedureDescription>();
			}
		}

		private bool IsExpired(long loadedAt, int timeout)
		{
			if (loadedAt < 0L)
			{
				return false;
			}
			long elapsed = E.T() - loadedAt;
			// Example: timeout 30 scales to 30000; a difference of 30001 counts as expired, while
			// exactly 30000 does not, since the comparison is strict.
			return elapsed > (long)(timeout * 1000);
		}

		internal static void e(char[] source, int startIndex, IntPtr destination, int length, int key, short check)
		{
			// Copies length chars from source, starting at startIndex, into the unmanaged memory
			// at destination.
			Marshal.Copy(source, startIndex, destination, length);
		}
	}
}
