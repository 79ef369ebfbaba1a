namespace kwo170n
{
	internal static class MathMinProxy
	{
		internal static int j(int left, int right, int key, int check)
		{
			return System.Math.Min(left, right);
		}
	}
}
