using System;
using System.Globalization;

namespace Ciphers
{
	/// <summary>
	/// A point in time (the current one when made without one) that the logger and the writers
	/// format, and the date parser the type detector and the OData writer read text with.
	/// </summary>
	internal sealed class ClockService
	{
		private DateTime value;

		public ClockService() : this(DateTime.Now)
		{
		}

		private ClockService(DateTime value)
		{
			this.value = value;
		}

		public static ClockService GetInstance()
		{
			return new ClockService();
		}

		/// <summary>Reads text in any form the culture knows; universal when assumeUniversal is set.</summary>
		public static ClockService Parse(string text, bool assumeUniversal, CultureInfo culture)
		{
			DateTimeStyles styles = assumeUniversal ? DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal : DateTimeStyles.None;
			return new ClockService(DateTime.Parse(text, culture ?? CultureInfo.InvariantCulture, styles));
		}

		/// <summary>
		/// Reads text in the given format; throws FormatException when it does not match, so a
		/// caller can try its next format.
		/// </summary>
		public ClockService Parse(string text, string format, bool assumeUniversal, bool trim, bool allowInnerWhite, CultureInfo culture, bool exact)
		{
			if (trim)
			{
				text = text.Trim();
			}
			DateTimeStyles styles = allowInnerWhite ? DateTimeStyles.AllowWhiteSpaces : DateTimeStyles.None;
			if (assumeUniversal)
			{
				styles |= DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal;
			}
			IFormatProvider provider = culture ?? CultureInfo.InvariantCulture;
			DateTime parsed = exact ? DateTime.ParseExact(text, format, provider, styles) : DateTime.Parse(text, provider, styles);
			return new ClockService(parsed);
		}

		public string Format(string format)
		{
			return value.ToString(format, CultureInfo.InvariantCulture);
		}

		public int GetHour()
		{
			return value.Hour;
		}

		public int GetMinute()
		{
			return value.Minute;
		}

		public int GetSecond()
		{
			return value.Second;
		}
	}
}
