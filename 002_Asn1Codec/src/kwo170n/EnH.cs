namespace kwo170n {
/// <summary>
/// REPLACE function; it needs exactly three arguments and delegates the replacement to the replace formatter
/// instance.
/// </summary>
public class EnH : TemplateFunctionBase, iw {
    public string Iq() {
        string getinfo = "<mirorel:info title='REPLACE(string_expression, string_pattern, string_replacement)' desc='Replaces all occurrences of a string with another string.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='string_expression' desc='The string expression to be searched. Can be a character or binary data type.' req='true' /><input name='string_pattern' desc='The substring to be found. Cannot be an empty string.' req='true'/><input name='string_replacement' desc='The replacement string.' req='true'/><output desc='The new string.'/></mirorel:info>";
        return getinfo;
    }

    public override string Wq(string[] args) {
        if (args == null || args.Length != 3) {
            throw SqlFunctionMessages.f(StringTools.FA(this), "You must set three parameters.");
        }

        // If any argument is null the result is null, and the formatter is not called.
        if (args[0] == null || args[1] == null || args[2] == null) {
            return null;
        } else {
            // The pattern and replacement go to the formatter as options. The metadata says an empty pattern
            // is not allowed, but no check for it is made here.
            return (string)F.Format(args[0], new string[] { args[1], args[2] });
        }



    }
    private static MelmeTro.Formatters.replace F = new MelmeTro.Formatters.replace();

}

}
