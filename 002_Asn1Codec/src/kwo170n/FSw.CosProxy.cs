namespace kwo170n {
internal sealed partial class FSw
{
	internal static double q(double value, int key, int check)
	{
		return System.Math.Cos(value);
	}
}
}
