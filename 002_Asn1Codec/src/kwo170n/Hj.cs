namespace kwo170n
{
	internal static class Hj
	{
		internal static object S<T0>(T0 type, int key, int check) where T0 : System.Type
		{
			return System.Activator.CreateInstance(type);
		}
	}
}
