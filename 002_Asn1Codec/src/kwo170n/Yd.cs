namespace kwo170n
{
	internal static class Yd
	{
		internal static void w<T0>(T0 syncRoot, int key, int check)
		{
			System.Threading.Monitor.Enter(syncRoot);
		}
	}
}
