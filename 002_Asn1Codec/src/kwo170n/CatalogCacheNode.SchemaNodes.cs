namespace kwo170n {
	internal sealed partial class CatalogCacheNode {
		/// <summary>
		/// The catalog's schema nodes (its declaration was missing; its users fill and read it).
		/// </summary>
		internal ng<SchemaCacheNode> G;
	}
}
