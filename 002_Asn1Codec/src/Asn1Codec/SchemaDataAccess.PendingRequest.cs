namespace Asn1Codec
{
	internal static partial class SchemaDataAccess
	{
		/// <summary>What a mirorel:info keyword holds: its node and the operation info built from it.</summary>
		internal sealed class PendingRequest
		{
			internal PathNode2 Handler;
			internal OperationInfo Sink;
		}
	}
}
