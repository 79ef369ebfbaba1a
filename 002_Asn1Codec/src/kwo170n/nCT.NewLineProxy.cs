namespace kwo170n
{
	public partial class nCT
	{
		internal static string A(int key, int check)
		{
			return System.Environment.NewLine;
		}
	}
}
