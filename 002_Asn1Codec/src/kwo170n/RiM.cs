namespace kwo170n
{
	internal static class RiM
	{
		internal static System.Array R<T0, T1>(T0 list, T1 type, int key, int check) where T0 : System.Collections.ArrayList where T1 : System.Type
		{
			return list.ToArray(type);
		}
	}
}
