namespace kwo170n
{
	internal static class nMM
	{
		internal static double i(double value, int key, int check)
		{
			return System.Math.Ceiling(value);
		}
	}
}
