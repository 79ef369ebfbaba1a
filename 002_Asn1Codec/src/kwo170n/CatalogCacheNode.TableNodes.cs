namespace kwo170n {
	internal sealed partial class CatalogCacheNode {
		/// <summary>
		/// The schema's table nodes (its declaration was missing; its users fill and read it).
		/// </summary>
		internal ng<SchemaCacheNode> G;
	}
}
