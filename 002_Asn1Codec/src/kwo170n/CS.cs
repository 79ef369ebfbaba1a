namespace kwo170n
{
	internal static class CS
	{
		internal static string D<T0>(T0 format, object[] args, int key, int check)
		{
			return string.Format((string)(object)format, args);
		}
	}
}
