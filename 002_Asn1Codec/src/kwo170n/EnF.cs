/*
 * Finds the 1-based position of a SQL-style pattern in the second argument by turning the pattern
 * into a regular expression and matching it. It returns "0" when there is no match, and only
 * patterns that start or end with % are searched at all.
 */
using System;

namespace kwo170n {
public class EnF : TemplateFunctionBase, iw {
    public string Iq() {
        string getinfo = "<mirorel:info title='PATINDEX(pattern, expression)' desc='Returns the starting position of the first occurrence of the pattern in the expression. Returns 0 if the pattern is not found.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='pattern' desc='The character expression that contains the sequence to be found. The wild-card character % can be used only at the start or end of the expression.' req='true'/><input name='expression' desc='The expression, typically a column, to search for the pattern.' req='true'/><output desc='The starting position of the first occurrence of the pattern in the expression.' xs:type='int'/></mirorel:info>";
        return getinfo;
    }

    public override string Wq(string[] args) {
        // A null or empty pattern yields null rather than "0".
        if (args[0] == null || args[0].Length == 0) {
            return null;
        }

        string pattern = args[0];
        bool af = false, bf = false;
        if (pattern.StartsWith("%")) {
            af = true;
        }
        if (pattern.EndsWith("%")) {
            bf = true;
        }

        if (af && bf) {
            pattern= Ek.M(pattern, 1, pattern.Length - 1);
        }
        else if (af && !bf) {
            pattern = Ek.n(pattern, 1) + '$';
        }
        else if (!af && bf) {
            pattern = '^' + Ek.M(pattern, 0, pattern.Length-1);
        }
        else {
            // A pattern with no % at either end is never matched and always gives "0".
            return "0";
        }
        var gg = new EF();
        for (int i = 0; i < pattern.Length; i++) {
            char c = pattern[i];
            // Each '_' becomes the regex ".+", while every other character, regex metacharacters
            // included, goes to gg.l unchanged.
            if (c == '_') {
                gg.l(".+");
            } else {
                gg.l(c);
            }
        }
        pattern = gg.ToString();

        // Singleline lets '.' also match newlines.
        System.Text.RegularExpressions.Regex m = new System.Text.RegularExpressions.Regex(pattern, System.Text.RegularExpressions.RegexOptions.Singleline);
        var a = m.Match(args[1]);


        if (a.Success) {
            // Match.Index is 0-based, so a match at the first character returns "1".
            return "" + (a.Index+1);
        }
        else {
            return "0";
        }
        
    }
}

}
