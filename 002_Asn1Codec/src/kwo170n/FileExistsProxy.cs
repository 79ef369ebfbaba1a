namespace kwo170n
{
	internal static class FileExistsProxy
	{
		internal static bool x<T0>(T0 path, int key, int check)
		{
			return System.IO.File.Exists((string)(object)path);
		}
	}
}
