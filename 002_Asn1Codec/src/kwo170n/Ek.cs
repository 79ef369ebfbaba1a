using System;
using System.Collections.Generic;

namespace kwo170n
{
	/// <summary>
	/// String helpers: slices by start and end index, case-insensitive equality and splitting.
	/// </summary>
	internal static class Ek
	{
		/// <summary>
		/// Ordinal, culture-independent comparison; two nulls are equal.
		/// </summary>
		public static bool p(string left, string right)
		{
			return string.Compare(left, right, StringComparison.OrdinalIgnoreCase) == 0;
		}

		/// <summary>
		/// end is exclusive, so the length taken is end - start.
		/// </summary>
		public static string M(string text, int start, int end)
		{
			return text.Substring(start, end - start);
		}

		public static string n(string text, int start)
		{
			return text.Substring(start);
		}

		public static string Y(EF text, int start, int end)
		{
			return text.ToString().Substring(start, end - start);
		}

		public static string Y(string text, int start, int end)
		{
			return text.Substring(start, end - start);
		}

		/// <summary>
		/// Splits on each single character of separators, not on the whole string. Empty pieces
		/// are dropped, and a null or empty text gives an empty array. "a, b,,c" with "," gives
		/// "a", " b", "c".
		/// </summary>
		public static string[] C(string text, string separators)
		{
			List<string> parts = new List<string>();
			if (string.IsNullOrEmpty(text))
			{
				return parts.ToArray();
			}
			int start = 0;
			for (int i = 0; i < text.Length; i++)
			{
				if (separators.IndexOf(text[i]) >= 0)
				{
					if (i > start)
					{
						parts.Add(text.Substring(start, i - start));
					}
					start = i + 1;
				}
			}
			if (start < text.Length)
			{
				parts.Add(text.Substring(start));
			}
			return parts.ToArray();
		}
	}
}
