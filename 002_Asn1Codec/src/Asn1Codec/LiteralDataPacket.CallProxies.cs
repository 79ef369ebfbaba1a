using System.Globalization;

namespace Asn1Codec
{
	internal sealed partial class LiteralDataPacket
	{
		/// <summary>Call proxy: the culture's calendar.</summary>
		internal static Calendar GetCultureCalendar<T0>(T0 culture, int first, char second)
		{
			if (((first ^ second) - 44) == 0)
			{
				return ((CultureInfo)(object)culture).Calendar;
			}
			return null;
		}
	}
}
