using System;
using System.Globalization;

namespace Asn1Codec
{
	public partial class FlexDate
	{
		/// <summary>
		/// The date in a .NET format for the culture; with gmt set, in UTC.
		/// </summary>
		public string FormatText(string format, bool gmt, CultureInfo culture)
		{
			return (gmt ? value.ToUniversalTime() : value).ToString(format, culture ?? CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Reads a date in the first of the formats that fits, else in any form the culture knows;
		/// with gmt set, a text without a zone is read as UTC. trim drops surrounding blanks;
		/// exactOnly refuses a text no format fits.
		/// </summary>
		public FlexDate R(string text, string[] formats, bool gmt, bool trim, bool exactOnly, CultureInfo culture)
		{
			CultureInfo provider = culture ?? CultureInfo.InvariantCulture;
			DateTimeStyles styles = gmt ? DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal : DateTimeStyles.None;
			if (trim)
			{
				text = text.Trim();
			}
			DateTime parsed;
			if (formats != null && formats.Length > 0 && DateTime.TryParseExact(text, formats, provider, styles, out parsed))
			{
				return new FlexDate(parsed);
			}
			if (exactOnly)
			{
				throw new FormatException("The date [" + text + "] fits none of the formats.");
			}
			return new FlexDate(DateTime.Parse(text, provider, styles));
		}

		/// <summary>
		/// Moves the date by hours, minutes and seconds.
		/// </summary>
		public FlexDate AddTime(int hours, int minutes, int seconds)
		{
			value = value.AddHours(hours).AddMinutes(minutes).AddSeconds(seconds);
			return this;
		}
	}
}
