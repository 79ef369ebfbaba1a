namespace kwo170n
{
	internal static class RCS
	{
		internal static double F(double value, int key, int check)
		{
			return System.Math.Floor(value);
		}
	}
}
