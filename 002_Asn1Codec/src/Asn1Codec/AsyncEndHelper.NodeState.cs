namespace Asn1Codec
{
	/// <summary>
	/// The node state of ChainedDataAccess, a nested type of AsyncEndHelper (whose other members
	/// are defined nowhere): the parent node and the connection.
	/// </summary>
	internal partial class AsyncEndHelper
	{
		internal sealed class NodeState
		{
			internal EvdeFen.Sql.IDataNode Parent;

			internal ApiServerConnectionBase Connection;

			internal NodeState()
			{
			}
		}
	}
}
