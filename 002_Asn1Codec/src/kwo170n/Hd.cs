namespace kwo170n
{
	internal static class Hd
	{
		internal static int K<T0>(T0 text, System.Globalization.NumberStyles style, int key, int check)
		{
			return int.Parse((string)(object)text, style);
		}
	}
}
