using System.Globalization;

namespace Asn1Codec
{
	public partial class FlexDate
	{
		/// <summary>
		/// The date in a .NET format, in the invariant culture or the current one (006's twin is
		/// DateValue.FormatWithFlag; Format is its invariant form).
		/// </summary>
		public string FormatLocal(string format, bool invariant)
		{
			return FormatText(format, false, invariant ? CultureInfo.InvariantCulture : CultureInfo.CurrentCulture);
		}

		public string Format(string format)
		{
			return FormatLocal(format, true);
		}

		/// <summary>The same point in time (006's twin is DateValue.EqualsValue).</summary>
		public bool EqualsValue(FlexDate other)
		{
			return other != null && value == other.value;
		}
	}
}
