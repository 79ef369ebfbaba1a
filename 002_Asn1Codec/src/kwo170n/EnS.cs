/*
 * Wraps a name of 1 to 128 characters in delimiters, as SQL QUOTENAME does. The delimiter comes
 * from an optional second argument, and it is doubled wherever it occurs inside the name.
 */
namespace kwo170n {
public class EnS : TemplateFunctionBase, iw {
    public string Iq() {
        string getinfo = "<mirorel:info title='QUOTENAME(character_string [, quote_character])' desc='Returns a valid SQL Server-delimited identifier by adding the necessary delimiters to the specified Unicode string.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_string' desc='The string of Unicode character data. The string is limited to 128 characters. Inputs greater than 128 characters return null.' req='true' /><input name='quote_character' desc='The optional single character to be used as the delimiter. Can be a single quotation mark, a left or right bracket, or a double quotation mark. If quote_character is not specified brackets are used.' /><output desc='The quoted string.'/></mirorel:info>";
        return getinfo;
    }

    public override string Wq(string[] args) {      
        if (args.Length < 1) {
            throw SqlFunctionMessages.f(StringTools.FA(this), "At least one parameter is required.");
        }

        if (args.Length > 2) {
            throw SqlFunctionMessages.f(StringTools.FA(this), "You must set two parameters.");
        }

        // Null, empty or over-128-character names return null before any delimiter is chosen.
        if (args[0] == null || args[0].Length == 0 || args[0].Length > 128) {
            return null;
        }
        
        string ret = args[0];
        char quote;
        // A missing, null or empty second argument means brackets. Otherwise only its first
        // character counts, and it is not checked against a list of allowed quotes.
        if (args.Length <= 1 || args[1]==null || args[1].Length == 0) {
            quote = ']';
        } else {
            quote = args[1][0];
        }

        // '[' and ']' both end up as ']', so either choice gives bracket delimiting.
        if (quote == '[') {
            quote = ']';
        }


        var buff = new EF();
        // Brackets are the one pair whose opening character differs from the closing one; any
        // other quote opens and closes with the same character.
        if (quote == ']') {
            buff.l('[');
        }
        else {
            buff.l(quote);
        }

        for (int i = 0; i < ret.Length; i++) {
            char a = ret[i];
            // Only the closing character is doubled, so a name a]b is passed to buff as a, ], ],
            // b.
            if (a == quote) {
                buff.l(a).l(a);
            } else {
                buff.l(a);
            }
        }

        buff.l(quote);
        return buff.ToString();
    }

}

}
