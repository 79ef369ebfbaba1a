/*
 * Root of the metadata cache. It holds one CatalogCacheNode per catalog in t, and b records a full
 * load (3), partial inserts (2) or a refresh (1). Catalogs are matched by the normalized T that
 * the CatalogCacheNode constructor derives from a name, so lookups build a throwaway node as a
 * probe.
 */
namespace kwo170n {
	internal sealed partial class MetadataCacheRoot : MetadataCacheNode {
		public MetadataCacheRoot(IConnectionInfo connection) : base(connection) {
			this.t = new ng<CatalogCacheNode>();
		}

		/// <summary>
		/// An expired root drops every catalog; otherwise each catalog runs the same age check on
		/// itself.
		/// </summary>
		public void v(int seconds) {
			if (base.w(seconds)) {
				this.t.Clear();
			} else {
				for (int i = 0; i < this.t.h(); i++) {
					this.t.Get(i).f(seconds);
				}
			}
			this.b = 1;
		}

		public int f() {
			int num = 0;
			for (int i = 0; i < this.t.h(); i++) {
				MetadataCacheNode schema = this.t.Get(i);
				for (int j = 0; j < (schema as CatalogCacheNode).u().h(); j++) {
					object table = (schema as CatalogCacheNode).u().Get(j);
					num += (table as SchemaCacheNode).t.K();
				}
			}
			return num;
		}

		public int P() {
			int num = 0;
			for (int i = 0; i < this.t.h(); i++) {
				object schema = this.t.Get(i);
				for (int j = 0; j < (schema as CatalogCacheNode).u().h(); j++) {
					object table = (schema as CatalogCacheNode).u().Get(j);
					num += (table as SchemaCacheNode).j.K();
				}
			}
			return num;
		}

		/// <summary>
		/// Counts schema nodes across all catalogs; for example, catalogs with 2 and 3 schemas give
		/// 5.
		/// </summary>
		public int D() {
			int num = 0;
			for (int i = 0; i < this.t.h(); i++) {
				object schema = this.t.Get(i);
				for (int j = 0; j < (schema as CatalogCacheNode).u().h(); j++) {
					num++;
				}
			}
			return num;
		}

		public ng<CatalogCacheNode> E() {
			return this.t;
		}

		public string[] P(int seconds) {
			// Names come back only for a complete list loaded by i that has not expired. An empty
			// list also yields null.
			if (!base.w(seconds) && this.b == 3) {
				ng<string> names = new ng<string>();
				for (int i = 0; i < this.t.h(); i++) {
					names.Add(this.t.Get(i).K());
				}
				return names.h() != 0 ? names.m() : null;
			}
			return null;
		}

		public int w(CatalogCacheNode schema) {
			int result;
			if (schema == null) {
				result = -1;
			} else if (schema.T == null) {
				result = -1;
			} else {
				for (int i = 0; i < this.t.h(); i++) {
					if (StringEqualsProxy.Q<string, string>(schema.T, this.t.Get(i).T, 955, 897)) {
						result = i;
						return result;
					}
				}
				result = -1;
			}
			return result;
		}

		public CatalogCacheNode Q(string name) {
			// The probe node is never stored; it only supplies the normalized key for w.
			int num = this.w(new CatalogCacheNode(name, base.metadataConnection));
			if (num > -1) {
				return this.t.Get(num);
			}
			return null;
		}

		public void N(string name) {
			if (this.b != 3) {
				if (name == null) {
					this.b = 3;
				} else {
					this.b = 2;
				}
			}
		}

		public int r() {
			return this.b;
		}

		public void i(string[] names) {
			this.t.Clear();
			this.b = 3;
			for (int i = 0; i < names.Length; i++) {
				this.t.Add(new CatalogCacheNode(names[i], base.metadataConnection));
			}
		}

		public CatalogCacheNode f(string name) {
			// On a key match, t.x receives a fresh node with no schemas at that index; otherwise
			// the node is appended. b is left as it is.
			object obj = new CatalogCacheNode(name, base.metadataConnection);
			int num = this.w(obj as CatalogCacheNode);
			if (num > -1) {
				this.t.x(num, obj as CatalogCacheNode);
			} else {
				this.t.Add(obj as CatalogCacheNode);
			}
			return obj as CatalogCacheNode;
		}
	}
}
