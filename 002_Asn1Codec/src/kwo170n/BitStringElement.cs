namespace kwo170n
{
	/// <summary>
	/// Tag 3 value written through E, unlike the O writer used by the other byte types.
	/// </summary>
	internal sealed class BitStringElement : BerElement
	{
		public BitStringElement()
		{
			x = 3;
		}

		public BitStringElement(byte[] _)
		{
			x = 3;
			t = _;
		}

		public override void GF(BerEncodingBuffer _)
		{
			_.E(t, x);
		}
	}
}
