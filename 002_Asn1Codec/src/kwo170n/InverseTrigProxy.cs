namespace kwo170n
{
	internal static class InverseTrigProxy
	{
		internal static double j(double value, int key, int check)
		{
			return System.Math.Asin(value);
		}

		internal static double j(float value, int key, int check)
		{
			return System.Math.Acos(value);
		}
	}
}
