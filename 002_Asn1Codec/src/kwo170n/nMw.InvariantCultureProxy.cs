using System.Globalization;

namespace kwo170n
{
	public partial class nMw
	{
		internal static CultureInfo f(char key, int check)
		{
			return CultureInfo.InvariantCulture;
		}
	}
}
