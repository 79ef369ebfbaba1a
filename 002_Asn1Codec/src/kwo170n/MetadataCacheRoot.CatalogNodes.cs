namespace kwo170n {
	internal sealed partial class MetadataCacheRoot {
		/// <summary>
		/// The root's catalog nodes (its declaration was missing; its users fill and read it).
		/// </summary>
		internal ng<CatalogCacheNode> t;
	}
}
