namespace kwo170n
{
	internal partial class Fwa
	{
		internal static bool K<T0, T1>(T0 text, T1 prefix, int key, int check)
		{
			return ((string)(object)text).StartsWith((string)(object)prefix);
		}
	}
}
