namespace kwo170n
{
	public partial class nZi
	{
		/// <summary>
		/// ArrayList.Remove of one item. key and check are not used.
		/// </summary>
		internal static void K<T0, T1>(T0 list, T1 item, int key, int check) where T0 : System.Collections.ArrayList
		{
			list.Remove(item);
		}
	}
}
