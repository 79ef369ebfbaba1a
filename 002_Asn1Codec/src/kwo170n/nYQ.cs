namespace kwo170n
{
	internal static class nYQ
	{
		internal static string W<T0, T1>(T0 directory, T1 name, int key, int check)
		{
			return System.IO.Path.Combine((string)(object)directory, (string)(object)name);
		}
	}
}
