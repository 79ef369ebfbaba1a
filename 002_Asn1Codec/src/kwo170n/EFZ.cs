namespace kwo170n
{
	internal static partial class EFZ
	{
		internal static int p<T0>(T0 table, int key, int check) where T0 : System.Collections.Hashtable
		{
			return table.Count;
		}

		internal static string v<T0>(T0 builder, int start, int length, int key, int check)
		{
			return ((System.Text.StringBuilder)(object)builder).ToString(start, length);
		}
	}
}
