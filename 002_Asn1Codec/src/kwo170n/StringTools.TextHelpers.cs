namespace kwo170n
{
	internal static partial class StringTools
	{
		/// <summary>
		/// The text without its trailing whitespace (RTRIM); leading spaces stay.
		/// </summary>
		public static string ut(string text)
		{
			return text.TrimEnd();
		}

		/// <summary>
		/// An exception's full text (type, message and stack), as an error's details keep it.
		/// </summary>
		public static string Fj(System.Exception e)
		{
			return e.ToString();
		}

		/// <summary>
		/// A long, as FK reads an int: a null or unparsable value gives the default.
		/// </summary>
		public static long Fa(object value, long defaultValue)
		{
			long result;
			if (value == null || !long.TryParse(value.ToString().Trim(), out result))
			{
				return defaultValue;
			}
			return result;
		}
	}
}
