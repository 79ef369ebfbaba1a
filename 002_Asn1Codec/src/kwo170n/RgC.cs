namespace kwo170n
{
	/// <summary>
	/// Same byte handling as RgM, but with tag 22.
	/// </summary>
	internal sealed class RgC : RgM
	{
		public RgC()
		{
			x = 22;
		}
	}
}
