namespace kwo170n
{
	internal static class MathAtanProxy
	{
		internal static double T(double value, int key, int check)
		{
			return System.Math.Atan(value);
		}
	}
}
