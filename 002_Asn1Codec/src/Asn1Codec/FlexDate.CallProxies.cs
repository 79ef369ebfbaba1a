using System;
using System.Globalization;

namespace Asn1Codec
{
	public partial class FlexDate
	{
		/// <summary>
		/// Parses any form the culture knows; with gmt set, a text without a zone is read as UTC and
		/// the result is in UTC.
		/// </summary>
		public static FlexDate ParseCulture(string c, bool gmt, CultureInfo culture)
		{
			DateTimeStyles styles = gmt ? DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal : DateTimeStyles.None;
			return new FlexDate(DateTime.Parse(c, culture ?? CultureInfo.InvariantCulture, styles));
		}
	}
}
