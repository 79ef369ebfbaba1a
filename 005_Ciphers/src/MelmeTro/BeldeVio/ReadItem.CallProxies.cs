namespace MelmeTro.BeldeVio
{
	public partial class ReadItem
	{
		internal static System.Type Y<T0>(T0 typeName, int key1, char key2)
		{
			if (((key1 ^ key2) - 119) == 0)
			{
				return System.Type.GetType((string)(object)typeName);
			}
			return null;
		}

		/// <summary>Whether the two pointers are the same.</summary>
		internal static bool T(System.IntPtr first, System.IntPtr second, char key1, char key2)
		{
			return first == second;
		}
	}
}
