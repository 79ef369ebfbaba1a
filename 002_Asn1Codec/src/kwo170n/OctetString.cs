namespace kwo170n
{
	/// <summary>
	/// Raw byte value with tag 4, written from t exactly as stored.
	/// </summary>
	internal class OctetString : BerElement
	{
		public OctetString()
		{
			x = 4;
		}

		public OctetString(byte[] _)
		{
			x = 4;
			t = _;
		}

		public override void GF(BerEncodingBuffer _)
		{
			_.O(t, x);
		}
	}
}
