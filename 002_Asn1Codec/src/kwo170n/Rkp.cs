namespace kwo170n
{
	internal static class Rkp
	{
		internal static System.Text.StringBuilder R<T0>(T0 builder, char value, int key, int check)
		{
			return ((System.Text.StringBuilder)(object)builder).Append(value);
		}
	}
}
