namespace Asn1Codec
{
	internal partial class AsnIntegerEncoder
	{
		/// <summary>What an encrypted session key packet holds: the key id and the encrypted key.</summary>
		internal struct KeyMaterial
		{
			internal ByteBuffer3 B;
			internal ByteBuffer3 g;
		}
	}
}
