namespace kwo170n
{
	/// <summary>
	/// Raw byte value with tag 12, written without conversion.
	/// </summary>
	internal sealed class Utf8StringElement : BerElement
	{
		public Utf8StringElement()
		{
			x = 12;
		}

		public Utf8StringElement(byte[] _)
		{
			x = 12;
			t = _;
		}

		public override void GF(BerEncodingBuffer _)
		{
			_.O(t, x);
		}
	}
}
