namespace kwo170n
{
	internal static class SquareRootProxy
	{
		internal static double g(double value, int key, int check)
		{
			return System.Math.Sqrt(value);
		}
	}
}
