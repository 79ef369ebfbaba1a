namespace kwo170n
{
	public partial class a
	{
		/// <summary>
		/// The key packet, its list of parts and its buffer, held by FRQ.
		/// </summary>
		internal sealed class q
		{
			internal Asn1Codec.PublicKeyPacket T;

			internal ObjectVector amt;

			internal GrowableByteBuffer x;
		}

		/// <summary>
		/// The engine and its state, held by FTi.
		/// </summary>
		internal sealed class W
		{
			internal Asn1Codec.RandomGenerator2 t;

			internal IRandomGeneratorEvents v;
		}
	}
}
