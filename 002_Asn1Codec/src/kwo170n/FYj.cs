namespace kwo170n
{
	internal static partial class FYj
	{
		internal static void e<T0>(T0 syncRoot, int key, int check)
		{
			System.Threading.Monitor.Exit(syncRoot);
		}
	}
}
