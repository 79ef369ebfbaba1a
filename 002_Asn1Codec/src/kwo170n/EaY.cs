/*
 * Node-kind codes 0 to 3 and value-kind codes 0 to 5, read by EaQ; the last code of each set is
 * its upper bound.
 */
namespace kwo170n
{
	internal class EaY
	{
		public EaY()
		{
		}

		public static int e = 0;

		public static int K = 1;

		public static int j = 2;

		public static int u = 3;

		public static int F = 0;

		public static int d = 1;

		public static int o = 2;

		public static int Y = 3;

		public static int M = 4;

		public static int X = 5;
	}
}
