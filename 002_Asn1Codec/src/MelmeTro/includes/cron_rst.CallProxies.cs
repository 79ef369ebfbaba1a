namespace MelmeTro.includes
{
	internal sealed partial class cron_rst
	{
		internal static double ComputeAngleValue(double value, char key1, int key2)
		{
			return System.Math.Atan(value);
		}
	}
}
