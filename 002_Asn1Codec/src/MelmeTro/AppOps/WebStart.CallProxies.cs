using nsoftware.Sys.Internal.Public;

namespace MelmeTro.AppOps
{
	public partial class WebStart
	{
		internal static void SetDialOptions<T0>(T0 extensions, int options, int seed, int check) where T0 : RASDIALEXTENSIONS
		{
			extensions.dwfOptions = options;
		}
	}
}
