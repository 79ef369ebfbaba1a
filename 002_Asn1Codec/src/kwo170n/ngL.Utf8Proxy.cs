using System.Text;

namespace kwo170n
{
	public partial class ngL
	{
		internal static Encoding G(int key, int check)
		{
			return Encoding.UTF8;
		}
	}
}
