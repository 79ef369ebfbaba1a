namespace kwo170n
{
	internal static class FFH
	{
		internal static double F(double value, char key, int check)
		{
			return System.Math.Abs(value);
		}

		internal static double F(double value, char key, char check)
		{
			return System.Math.Sin(value);
		}
	}
}
