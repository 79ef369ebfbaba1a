namespace Asn1Codec
{
	internal sealed partial class Keccak224Hash
	{
		/// <summary>The state of SignatureInfoBuilder: its digest pipe, signature header and include-signature flag.</summary>
		internal struct StateSnapshot
		{
			internal DigestPipe Pipe;
			internal ByteBuffer3 Header;
			internal bool IncludeSignature;
		}
	}
}
