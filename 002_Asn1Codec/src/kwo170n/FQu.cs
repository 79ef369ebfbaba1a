namespace kwo170n
{
	internal static class FQu
	{
		internal static double T(double value, int key, int check)
		{
			return System.Math.Atan(value);
		}
	}
}
