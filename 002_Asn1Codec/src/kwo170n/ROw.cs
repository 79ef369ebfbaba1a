namespace kwo170n
{
	internal sealed partial class ROw
	{
		/// <summary>
		/// Monitor.Wait on the object for up to the given milliseconds. key and check are not used.
		/// </summary>
		internal static bool d<T0>(T0 lockObject, int milliseconds, char key, char check)
		{
			return System.Threading.Monitor.Wait(lockObject, milliseconds);
		}
	}
}
