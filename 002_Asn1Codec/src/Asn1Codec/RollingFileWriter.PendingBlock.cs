namespace Asn1Codec
{
	internal sealed partial class RollingFileWriter
	{
		internal sealed class PendingBlock
		{
			internal PublicKeyPacket Header;
			internal SignaturePacket Payload;
			internal int Length;
		}
	}
}
