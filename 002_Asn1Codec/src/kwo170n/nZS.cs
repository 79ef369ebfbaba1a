using System.Globalization;

namespace kwo170n
{
	internal static class nZS
	{
		internal static NumberFormatInfo c<T0>(T0 culture, int key, int check) where T0 : CultureInfo
		{
			return culture.NumberFormat;
		}
	}
}
