namespace kwo170n
{
	internal static class HashCodeProxy
	{
		internal static int K<T0>(T0 value, int key, int check)
		{
			return ((object)value).GetHashCode();
		}
	}
}
