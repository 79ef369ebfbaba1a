namespace kwo170n
{
	internal static partial class MonitorExitProxy
	{
		internal static void e<T0>(T0 syncRoot, int key, int check)
		{
			System.Threading.Monitor.Exit(syncRoot);
		}
	}
}
