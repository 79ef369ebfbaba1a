/*
 * Matches a whole string against a glob-style pattern: "*" takes any run, including none, "?"
 * takes exactly one character, "[...]" takes one character from a set or range, and a backslash
 * makes the next character literal. Match turns both strings into arrays, so null arguments throw.
 * MatchAt walks both arrays by index and calls itself to try each split point after a star.
 */
namespace SqlFunctions
{
    internal sealed class WildcardMatcher
    {
        public static bool Match(string text, string pattern, bool ignoreCase)
        {
            return MatchAt(text.ToCharArray(), 0, pattern.ToCharArray(), 0, ignoreCase);
        }

        public static bool MatchAt(char[] text, int textIndex, char[] pattern, int patternIndex, bool ignoreCase)
        {
            // Each pass uses up one pattern element and, unless it is a star, one text character;
            // success needs pattern and text to end together.
            while (true)
            {
                if (pattern.Length == patternIndex)
                {
                    return (text.Length == textIndex);
                }
                // Running out of text fails unless the next element is a star, which may match
                // nothing.
                if ((text.Length == textIndex) && (pattern[patternIndex] != '*'))
                {
                    return false;
                }
                if (pattern[patternIndex] == '*')
                {
                    patternIndex++;
                    // A trailing star matches whatever text is left.
                    if (pattern.Length == patternIndex)
                    {
                        return true;
                    }
                    // Tries the rest of the pattern at each text position from here on, so "a*c"
                    // against "abbc" tests "bbc" and "bc" and then succeeds at "c".
                    while (true)
                    {
                        if (MatchAt(text, textIndex, pattern, patternIndex, ignoreCase))
                        {
                            return true;
                        }
                        if (text.Length == textIndex)
                        {
                            return false;
                        }
                        textIndex++;
                    }
                }
                if (pattern[patternIndex] == '?')
                {
                    patternIndex++;
                    textIndex++;
                }
                else if (pattern[patternIndex] == '[')
                {
                    patternIndex++;
                    bool matched = false;
                    while (!matched)
                    {
                        // An empty set, or a pattern that ends inside the brackets, fails the
                        // match.
                        if ((pattern.Length == patternIndex) || (pattern[patternIndex] == ']'))
                        {
                            return false;
                        }
                        char low = ignoreCase ? char.ToUpper(pattern[patternIndex]) : pattern[patternIndex];
                        char current = ignoreCase ? char.ToUpper(text[textIndex]) : text[textIndex];
                        if (low == current)
                        {
                            matched = true;
                        }
                        else
                        {
                            // A dash makes a range that is checked in either direction, so "[z-a]"
                            // accepts the same letters as "[a-z]"; a failed range is skipped as a
                            // whole.
                            if ((patternIndex + 1 < pattern.Length) && (pattern[patternIndex + 1] == '-'))
                            {
                                // A dash at the very end of the pattern makes the whole match
                                // fail.
                                if (pattern.Length <= (patternIndex + 2))
                                {
                                    return false;
                                }
                                char high = ignoreCase ? char.ToUpper(pattern[patternIndex + 2]) : pattern[patternIndex + 2];
                                if (((low <= current) && (high >= current)) || ((low >= current) && (high <= current)))
                                {
                                    matched = true;
                                }
                                else
                                {
                                    patternIndex += 2;
                                }
                            }
                            if (!matched)
                            {
                                patternIndex++;
                            }
                        }
                    }
                    // After a hit, skips the rest of the set; a missing closing bracket leaves the
                    // index at the pattern end.
                    while (pattern[patternIndex] != ']')
                    {
                        patternIndex++;
                        if (pattern.Length == patternIndex)
                        {
                            patternIndex--;
                            break;
                        }
                    }
                    patternIndex++;
                    textIndex++;
                }
                else
                {
                    // A backslash at the end of the pattern cannot match anything.
                    if (pattern[patternIndex] == '\\')
                    {
                        patternIndex++;
                        if (pattern.Length == patternIndex)
                        {
                            return false;
                        }
                    }
                    char ch2 = pattern[patternIndex];
                    char ch3 = text[textIndex];
                    // Case is folded with char.ToUpper on both sides, as in sets.
                    if (ignoreCase)
                    {
                        ch2 = char.ToUpper(ch2);
                        ch3 = char.ToUpper(ch3);
                    }
                    if (ch2 != ch3)
                    {
                        return false;
                    }
                    patternIndex++;
                    textIndex++;
                }
            }
        }
    }
}
