namespace kwo170n
{
	internal static class nad
	{
		internal static double g(double value, int key, int check)
		{
			return System.Math.Sqrt(value);
		}
	}
}
