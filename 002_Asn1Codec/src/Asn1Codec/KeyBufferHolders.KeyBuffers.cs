namespace Asn1Codec
{
	/// <summary>Holder of the key buffers the ECC and RSA key containers share: four part buffers and the format/curve selector.</summary>
	internal static class KeyBufferHolders
	{
		internal sealed class KeyBuffers
		{
			internal ByteBuffer3 F;
			internal ByteBuffer3 d;
			internal ByteBuffer3 H;
			internal ByteBuffer3 x;
			internal int b;
		}
	}
}
