namespace Asn1Codec {
    partial class StringStack
    {
		internal sealed class NodeHolder
		{
			internal TextCodec2 node;

			internal NodeHolder()
			{
			}
		}
    }
}
