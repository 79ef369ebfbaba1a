namespace Asn1Codec
{
	internal sealed partial class SignatureInfoBuilder
	{
		internal sealed class ProcessingState
		{
			internal ByteBuffer3 digestBuffer;
			internal IPgpSettings transformChain;
		}
	}
}
