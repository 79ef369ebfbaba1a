namespace EvdeFen.Sql
{
	public partial class AddColumnAction
	{
		/// <summary>What an import resolver holds: the catalog it resolves libraries from.</summary>
		internal sealed class CatalogHolder
		{
			internal Asn1Codec.CatalogPath Catalog;
		}
	}
}
