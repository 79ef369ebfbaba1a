/*
 * Matches a string against a wildcard pattern. In the pattern, * stands for any run of characters,
 * ? for exactly one character, and <...> for one character from a set that may hold ranges; every
 * other character must match exactly. IsMatch lowercases both inputs first, while Match compares
 * case-sensitively.
 */
using System;

namespace kwo170n
{
	internal class WildcardMatcher
	{
		public static bool IsMatch(string stringValue, string patternValue)
		{
			bool result = WildcardMatcher.Match(stringValue.ToLower(), patternValue.ToLower());
			return result;
		}

		public static bool Match(string stringValue, string patternValue)
		{
			int i = 0;
			int j = 0;
			while (true)
			{
				if (patternValue.Length == i)
				{
					return stringValue.Length == j;
				}
				if (stringValue.Length == j && patternValue[i] != '*')
				{
					return false;
				}
				if (patternValue[i] == '*')
				{
					i++;
					if (patternValue.Length == i)
					{
						return true;
					}
					while (true)
					{
						// Tries the rest of the pattern against each suffix in turn. For "abc" and
						// "a*c", the suffix "bc" fails and the suffix "c" matches.
						if (WildcardMatcher.Match(stringValue.Substring(j), patternValue.Substring(i)))
						{
							return true;
						}
						if (stringValue.Length == j)
						{
							return false;
						}
						j++;
					}
				}
				if (patternValue[i] == '?')
				{
					i++;
					j++;
				}
				else if (patternValue[i] == WildcardMatcher.OpenBracket)
				{
					i++;
					while (true)
					{
						if (patternValue.Length == i || patternValue[i] == WildcardMatcher.CloseBracket)
						{
							return false;
						}
						if (patternValue[i] == stringValue[j])
						{
							break;
						}
						// A range may run in either direction, so "a-c" and "c-a" both accept 'b'.
						// A '-' at the end of the pattern fails the match.
						if (i + 1 < patternValue.Length && patternValue[i + 1] == '-')
						{
							if (patternValue.Length <= i + 2)
							{
								return false;
							}
							char rangeEnd = patternValue[i + 2];
							if (patternValue[i] <= stringValue[j] && rangeEnd >= stringValue[j])
							{
								break;
							}
							if (patternValue[i] >= stringValue[j] && rangeEnd <= stringValue[j])
							{
								break;
							}
							i += 2;
						}
						i++;
					}
					while (i < patternValue.Length && patternValue[i] != WildcardMatcher.CloseBracket)
					{
						i++;
					}
					// If the set has no closing '>', the index steps back one so that the next
					// increment leaves it at the end of the pattern.
					if (patternValue.Length == i)
					{
						i--;
					}
					i++;
					j++;
				}
				else
				{
					if (patternValue[i] != stringValue[j])
					{
						return false;
					}
					i++;
					j++;
				}
			}
		}

		internal static char Caret = '^';

		internal static char OpenBracket = '<';

		internal static char CloseBracket = '>';
	}
}
