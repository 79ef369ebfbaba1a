using EvdeFen.Sql;

namespace Asn1Codec
{
	/// <summary>
	/// The state holder of MetadataCache, a nested type of BlockTransformBase (whose other members
	/// are defined nowhere): the column and procedure-parameter caches, the catalog accessor and
	/// the connection they read.
	/// </summary>
	public partial class BlockTransformBase
	{
		internal sealed class CacheStore
		{
			internal TypedHashtable<string, TimeoutGuard> TableColumnCache;

			internal TypedHashtable<string, TimeoutGuard> ProcedureParameterCache;

			internal CacheCatalog catalogAccessor;

			internal IDataConnection conn;

			internal CacheStore()
			{
			}
		}
	}
}
