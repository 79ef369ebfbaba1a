namespace kwo170n
{
	public partial class EkE
	{
		internal static void x(int key, char check)
		{
			System.Windows.Forms.Application.DoEvents();
		}
	}
}
