namespace Ciphers
{
	internal class WildcardMatcher
	{
		internal static char CaretChar = '^';
		internal static char LessChar = '<';
		internal static char GreaterChar = '>';

		/**
		* return true if strings match
		*/
		public static bool Match(string original, string pattern)
		{
			// Both inputs go through the same transform before matching.
			return WildcardMatcher.MatchPattern(CsvWriter.TransformValue(original, 141, 151), CsvWriter.TransformValue(pattern, 690, 680));
		}

		/**
		* return true if strings match
		*/
		public static bool MatchPattern(string original, string pattern)
		{
			int numMeta = 0;
			int index = 0;

			while (true)
			{
				// end of pattern, must also be end of string
				if (pattern.Length == numMeta)
					return (original.Length == index);

				// end of string but still text
				if (original.Length == index && pattern[numMeta] != '*')
					return false;

				// next character is '*' for variable wildcard charcter
				if (pattern[numMeta] == '*')
				{
					numMeta += 1;
					if (pattern.Length == numMeta)
						return true;
					while (true)
					{
						// '*' can also match nothing
						if (MatchPattern(original.Substring(index), pattern.Substring(numMeta)))
							return true;
						if (original.Length == index)
							return false;
						index += 1;
					}
				}

				// next character is '?' for single wildcard character
				if (pattern[numMeta] == '?')
				{
					numMeta += 1;
					index += 1;
					continue;
				}

				// next character is '<' = start of a character set
				if (pattern[numMeta] == LessChar)
				{
					numMeta += 1;
					while (true)
					{
						// end of the set reached without a match
						if (pattern.Length == numMeta || pattern[numMeta] == GreaterChar)
							return false;
						if (pattern[numMeta] == original[index])
							break;
						// '-' defines range allowed
						if (numMeta + 1 < pattern.Length && pattern[numMeta + 1] == '-')
						{
							// A '-' in the last position of the pattern ends matching with no
							// match.
							if (pattern.Length <= numMeta + 2)
								return false;
							char patternChar = pattern[numMeta + 2];
							if (pattern[numMeta] <= original[index] && patternChar >= original[index])
								break;
							if (pattern[numMeta] >= original[index] && patternChar <= original[index])
								break;
							numMeta += 2;
						}
						numMeta += 1;
					}
					// skip to the end of the set
					while (numMeta < pattern.Length && pattern[numMeta] != GreaterChar)
						numMeta += 1;
					// An unclosed set is treated as if it ran to the end of the pattern.
					if (pattern.Length == numMeta)
						numMeta -= 1;
					numMeta += 1;
					index += 1;
					continue;
				}

				// current character are a match
				if (pattern[numMeta] == original[index])
				{
					numMeta += 1;
					index += 1;
					continue;
				}

				// no reason to match
				return false;
			}
		}
	}
}
