/*
 * Caches the schema nodes of one catalog and expires or refreshes them by age. Field A records the
 * state of the list: 3 means fully loaded, 2 means partly built by single lookups, and 1 means
 * just refreshed. MetadataCacheRoot creates one of these per catalog and passes its refresh calls
 * down to f.
 */
namespace kwo170n {
	internal sealed partial class CatalogCacheNode : MetadataCacheNode {
		public CatalogCacheNode(string name, IConnectionInfo connection) : base(connection) {
			base.f = name;
			this.T = ResultColumn.F<string>(name, 764, '\u02C1');
			this.G = new ng<SchemaCacheNode>();
		}

		/// <summary>
		/// When this node is older than seconds, all children are dropped. Otherwise each child
		/// gets the same seconds. Either way the status becomes 1.
		/// </summary>
		public void f(int seconds) {
			if (base.w(seconds)) {
				this.G.Clear();
			} else {
				for (int i = 0; i < this.G.h(); i++) {
					this.G.Get(i).T(seconds);
				}
			}
			this.A = 1;
		}

		public string K() {
			return base.f;
		}

		public ng<SchemaCacheNode> u() {
			return this.G;
		}

		public int K(string name) {
			if (name == null) {
				return -1;
			}
			// The key is normalized by ResultColumn.F and compared with each child's T. The result
			// is the first matching index, or -1.
			name = ResultColumn.F<string>(name, 969, '\u03F4');
			int result;
			for (int i = 0; i < this.G.h(); i++) {
				if (StringEqualsProxy.Q<string, string>(ResultColumn.F<string>(name, 297, '\u0114'), ((MetadataCacheNode)this.G.Get(i)).T, 447, 389)) {
					result = i;
					return result;
				}
			}
			result = -1;
			return result;
		}

		public void E(string name) {
			// Status 3 is sticky. A null name marks a full listing and any other name marks a
			// partial one.
			if (this.A != 3) {
				if (name == null) {
					this.A = 3;
				} else {
					this.A = 2;
				}
			}
		}

		public int X() {
			return this.A;
		}

		public SchemaCacheNode w(string name) {
			int num = this.K(name);
			if (num > -1) {
				return this.G.Get(num);
			}
			return null;
		}

		internal ng<SchemaDescription> v(int seconds) {
			if (this.w(seconds)) {
				return null;
			}
			object obj = new ng<SchemaDescription>();
			for (int i = 0; i < this.G.h(); i++) {
				(obj as ng<SchemaDescription>).Add(this.G.Get(i).T());
			}
			return obj as ng<SchemaDescription>;
		}

		public void u(SchemaDescription[] tables) {
			this.G.Clear();
			this.A = 3;
			for (int i = 0; i < tables.Length; i++) {
				this.G.Add(new SchemaCacheNode(tables[i], base.metadataConnection));
			}
		}

		public SchemaCacheNode Q(string name) {
			int num = -1;
			// The description keeps the name as passed, even when it is null, while the lookup
			// uses the connection's schema name in its place. On a match, the new node goes to G.x
			// at that index; otherwise it is appended.
			object obj = new SchemaCacheNode(new SchemaDescription(base.f, name, null), base.metadataConnection);
			if (name == null) {
				name = base.metadataConnection.GetSchemaName();
			}
			name = ResultColumn.F<string>(name, 994, '\u03DF');
			for (int i = 0; i < this.G.h(); i++) {
				if (StringEqualsProxy.Q<string, string>(name, ((MetadataCacheNode)this.G.Get(i)).T, 542, 548)) {
					num = i;
					break;
				}
			}
			if (this.A != 3) {
				this.A = 2;
			}
			if (num >= 0) {
				this.G.x(num, obj as SchemaCacheNode);
			} else {
				this.G.Add(obj as SchemaCacheNode);
			}
			return obj as SchemaCacheNode;
		}

		private int A;
	}
}
