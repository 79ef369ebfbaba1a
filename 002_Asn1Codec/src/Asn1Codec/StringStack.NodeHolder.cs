namespace Asn1Codec {
    partial class StringStack
    {
		internal sealed class NodeHolder
		{
			internal MultiFormatCodec node;

			internal NodeHolder()
			{
			}
		}
    }
}
