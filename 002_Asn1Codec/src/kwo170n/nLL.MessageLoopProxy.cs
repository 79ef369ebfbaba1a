namespace kwo170n
{
	internal sealed partial class nLL
	{
		internal static bool y(int key, int check)
		{
			return System.Windows.Forms.Application.MessageLoop;
		}
	}
}
