namespace kwo170n
{
	/// <summary>
	/// Raw byte value with tag 12, written without conversion.
	/// </summary>
	internal sealed class Rgi : RgT
	{
		public Rgi()
		{
			x = 12;
		}

		public Rgi(byte[] _)
		{
			x = 12;
			t = _;
		}

		public override void GF(RdF _)
		{
			_.O(t, x);
		}
	}
}
