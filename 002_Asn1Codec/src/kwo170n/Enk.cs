/*
 * Removes leading blanks as SQL LTRIM does. It passes its single argument, null included, with an
 * empty option array to a trimstart formatter.
 */
using System;

namespace kwo170n {
/// <summary>
/// LTRIM function; it checks for exactly one argument and hands the trimming to the trimstart formatter.
/// </summary>
public class Enk : TemplateFunctionBase, iw {
    public string Iq() {
        string getinfo = "<mirorel:info title='LTRIM(character_expression)' desc='Returns the character expression with leading blanks removed.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><output desc='The character expression with leading blanks removed.'/></mirorel:info>";
        return getinfo;
    }

    public override string Wq(string[] args) {
        if (args.Length != 1) {
            throw SqlFunctionMessages.f(StringTools.FA(this), "You must set one parameter.");
        }

        return T.Format(args[0], new string[0]) as string;
    }

    /// <summary>
    /// One static formatter instance serves every call on every Enk object, so Format runs without
    /// constructing a formatter per call.
    /// </summary>
    private static MelmeTro.Formatters.trimstart T = new MelmeTro.Formatters.trimstart();
}

}
