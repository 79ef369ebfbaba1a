namespace MelmeTro.FeedOps
{
	public partial class Union
	{
		/// <summary>
		/// Asn1Codec.DelimitedFileDataAccess's state: the next access in the chain, the connection
		/// that gives its settings, and its parent node. The outer class only names it.
		/// </summary>
		internal struct DataCursor
		{
			internal EvdeFen.Sql.IDataAccess Access;
			internal Asn1Codec.ApiServerConnectionBase Provider;
			internal EvdeFen.Sql.IDataNode Node;
		}
	}
}
