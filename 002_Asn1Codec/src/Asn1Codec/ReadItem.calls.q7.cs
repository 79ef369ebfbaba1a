namespace MelmeTro.BeldeVio
{
	public partial class ReadItem
	{
		/// <summary>Whether the two pointers are the same.</summary>
		internal static bool T(System.IntPtr first, System.IntPtr second, char key1, char key2)
		{
			return first == second;
		}
	}
}
