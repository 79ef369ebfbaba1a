namespace kwo170n
{
	/// <summary>
	/// Raw byte value with tag 4, written from t exactly as stored.
	/// </summary>
	internal class RgM : RgT
	{
		public RgM()
		{
			x = 4;
		}

		public RgM(byte[] _)
		{
			x = 4;
			t = _;
		}

		public override void GF(RdF _)
		{
			_.O(t, x);
		}
	}
}
