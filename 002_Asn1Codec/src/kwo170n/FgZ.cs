namespace kwo170n
{
	internal sealed partial class FgZ
	{
		/// <summary>
		/// Monitor.Pulse on the lock, waking one waiting thread. key and check are not used.
		/// </summary>
		internal static void M<T0>(T0 lockObject, char key, int check)
		{
			System.Threading.Monitor.Pulse(lockObject);
		}
	}
}
