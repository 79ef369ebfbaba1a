namespace kwo170n
{
	internal sealed partial class vn
	{
		/// <summary>
		/// Monitor.Wait on the lock for up to the given milliseconds, as the slot pool's twin waits.
		/// </summary>
		internal static bool F(object lockObject, int milliseconds)
		{
			return System.Threading.Monitor.Wait(lockObject, milliseconds);
		}
	}
}
