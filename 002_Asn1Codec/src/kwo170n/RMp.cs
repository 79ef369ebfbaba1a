namespace kwo170n
{
	internal static class RMp
	{
		internal static System.PlatformID R<T0>(T0 system, int key, int check)
		{
			return ((System.OperatingSystem)(object)system).Platform;
		}
	}
}
