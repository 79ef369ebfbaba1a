/*
 * Matches a name against a mask in which * stands for any run of characters, ? for exactly one
 * character, and <...> for one character from a set of single characters or ranges such as a-c.
 * MatchPattern walks both strings with two indexes and recurses on the remainders after each *.
 * IsMatch first passes both arguments through GetPathPart. Other characters must be equal, so case
 * has to agree.
 */
namespace Asn1Codec
{
    public class WildcardMatcher
    {
        internal static char EscapeChar = '^';
        internal static char OpenBracket = '<';
        internal static char CloseBracket = '>';

        public static bool IsMatch(string filename, string pattern)
        {
            return MatchPattern(MelmeTro.includes.infoModal_rst.GetPathPart<string>(filename, 45, 26), MelmeTro.includes.infoModal_rst.GetPathPart<string>(pattern, 993, 982));
        }

        public static bool MatchPattern(string name, string mask)
        {
            var returnable = true;

            var maskIndex = 0;
            var nameIndex = 0;

            do
            {
                // Once the mask is used up, the match succeeds only if the name is used up too.
                // For example, mask ab against abc stops here at indexes 2 and 2 and fails.
                if ((ValueHelper.MeasureStringLength<string>(mask, 486, 499) == maskIndex))
                {
                    returnable = ValueHelper.MeasureStringLength<string>(name, 461, 472) == nameIndex;
                    break;
                }

                // When the name is used up but the mask is not, only a * can still match, because
                // ? and sets each need a character. This check also keeps nameIndex in range for
                // every read below.
                if ((ValueHelper.MeasureStringLength<string>(name, 415, 394) == nameIndex) && (ColumnVisitor.ReadCharAt<string>(mask, maskIndex, '\u03C3', '\u03AC') != '*'))
                {
                    returnable = false;
                    break;
                }

                if (ColumnVisitor.ReadCharAt<string>(mask, maskIndex, '\u014C', '\u0123') == '*')
                {
                    maskIndex++;
                    // A trailing * accepts whatever is left of the name, including nothing.
                    if ((ValueHelper.MeasureStringLength<string>(mask, 745, 764) == maskIndex))
                    {
                        returnable = true;
                        break;
                    }
                    // Tries the rest of the mask against each suffix of the name, starting with no
                    // skip and ending with the empty suffix. For example, a*c against abbc tries
                    // bbc, then bc, then c, which matches.
                    while (true)
                    {
                        if (MatchPattern(SyncStatusTable.SubstringFrom<string>(name, nameIndex, 405, 408), SyncStatusTable.SubstringFrom<string>(mask, maskIndex, 345, 340)))
                        {
                            returnable = true;
                            break;
                        }

                        if ((ValueHelper.MeasureStringLength<string>(name, 221, 200) == nameIndex))
                        {
                            returnable = false;
                            break;
                        }
                        nameIndex++;
                    }
                    // The result of the * search ends the whole match, because the recursion has
                    // already checked everything after it.
                    break;
                }

                // ? accepts any single name character.
                if (ColumnVisitor.ReadCharAt<string>(mask, maskIndex, '\u023C', '\u0253') == '?')
                {
                    maskIndex++;
                    nameIndex++;
                    continue;
                }

                // A set scans its entries until > or the end of the mask. For example, with mask
                // <a-c>x and name bx, entry a-c contains b, the scan skips to >, and x then
                // matches x.
                if (ColumnVisitor.ReadCharAt<string>(mask, maskIndex, '\u0399', '\u03F6') == OpenBracket)
                {
                    maskIndex++;

                    var matched = false;
                    while (true)
                    {
                        if ((ColumnVisitor.ReadCharAt<string>(mask, maskIndex, '\u0165', '\u010A') == CloseBracket) || (ValueHelper.MeasureStringLength<string>(mask, 824, 813) == maskIndex))
                        {
                            break;
                        }

                        if (ColumnVisitor.ReadCharAt<string>(mask, maskIndex, '\u03E2', '\u038D') == ColumnVisitor.ReadCharAt<string>(name, nameIndex, '\u03AD', '\u03C2'))
                        {
                            matched = true;
                            break;
                        }

                        // A range accepts either order, so <a-c> and <c-a> both match b.
                        if (ColumnVisitor.ReadCharAt<string>(mask, (maskIndex + 1), '\u0276', '\u0219') == '-')
                        {
                            // A - with no character after it ends the scan unmatched, so the whole
                            // match fails.
                            if ((ValueHelper.MeasureStringLength<string>(mask, 540, 521) <= (maskIndex + 2)))
                            {
                                break;
                            }

                            var to = ColumnVisitor.ReadCharAt<string>(mask, (maskIndex + 2), '\u02F4', '\u029B');

                            if ((ColumnVisitor.ReadCharAt<string>(mask, maskIndex, '\u0265', '\u020A') <= ColumnVisitor.ReadCharAt<string>(name, nameIndex, 'd', '\u000B')) && (to >= ColumnVisitor.ReadCharAt<string>(name, nameIndex, 'K', '$')))
                            {
                                matched = true;
                                break;
                            }

                            if ((ColumnVisitor.ReadCharAt<string>(mask, maskIndex, '\u0290', '\u02FF') >= ColumnVisitor.ReadCharAt<string>(name, nameIndex, '\u00D5', '\u00BA')) && (to <= ColumnVisitor.ReadCharAt<string>(name, nameIndex, '\u008E', '\u00E1')))
                            {
                                matched = true;
                                break;
                            }
                            // Steps past the range start and the -, and the increment below steps
                            // over its end.
                            maskIndex = (maskIndex + 2);
                        }
                        maskIndex++;
                    }

                    if (!matched)
                    {
                        returnable = false;
                        break;
                    }

                    // Advances to the closing >. If the mask ends without one, it steps back one
                    // place so the increment below leaves maskIndex at the mask length, and the
                    // next pass checks whether the name is used up.
                    while ((mask.Length == maskIndex) || (mask[maskIndex] != CloseBracket))
                    {
                        if ((mask.Length == maskIndex))
                        {
                            maskIndex--;
                            break;
                        }
                        maskIndex++;
                    }
                    maskIndex++;
                    nameIndex++;
                    continue;
                }

                // Any other mask character must equal the name character exactly.
                if ((mask[maskIndex] != name[nameIndex]))
                {
                    returnable = false;
                    break;
                }
                maskIndex++;
                nameIndex++;
                continue;
            } while (true);

            return returnable;
        }
    }
}
