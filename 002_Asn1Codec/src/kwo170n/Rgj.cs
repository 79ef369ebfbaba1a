namespace kwo170n
{
	internal static class Rgj
	{
		internal static string e<T0>(T0 builder, int key, int check)
		{
			return ((System.Text.StringBuilder)(object)builder).ToString();
		}
	}
}
