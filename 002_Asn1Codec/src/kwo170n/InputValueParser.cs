using System;

namespace kwo170n
{
	/// <summary>
	/// Number and flag parsing of input texts, as Asn1Codec.InputDescriptorBase reads its inputs.
	/// </summary>
	internal static class InputValueParser
	{
		/// <summary>
		/// A text that is not a number throws a FormatException.
		/// </summary>
		internal static long P(string text)
		{
			return Convert.ToInt64(text);
		}

		internal static int y(string text)
		{
			return int.Parse(text);
		}

		/// <summary>
		/// Only "true", in any case, reads as true.
		/// </summary>
		internal static bool a(string text)
		{
			return "TRUE".Equals(text, StringComparison.OrdinalIgnoreCase);
		}
	}
}
