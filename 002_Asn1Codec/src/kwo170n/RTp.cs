namespace kwo170n
{
	internal static partial class RTp
	{
		internal static double A(double y, double x, int key, int check)
		{
			return System.Math.Atan2(y, x);
		}
	}
}
