namespace Asn1Codec
{
	internal sealed partial class PriorityFrame
	{
		internal sealed class PayloadBuffers
		{
			internal byte[] primary;
			
			internal byte[] secondary;
		}
	}
}
