/*
 * Supplies metadata for a string-reversal function. Its Wq requires exactly one argument and
 * returns null for a null one; otherwise it returns the text of r() on an EF built from the
 * argument.
 */
namespace kwo170n {
public class EnT : TemplateFunctionBase, iw {
    public string Iq() {
        string getinfo = "<mirorel:info title='REVERSE ( string_expression )' desc='Returns the reverse order of the string expression.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='string_expression' desc='The string.' required='true' /><output desc='The reversed string.'/></mirorel:info>";
        return getinfo;
    }

    public override string Wq(string[] args) {
        if (args.Length != 1) {
            throw SqlFunctionMessages.f("reverse", "You must set one parameter.");
        }

        string ret;
        if (args[0] == null) {
            // Null stays null instead of becoming an empty string.
            ret = null;
        }else {
            var bf = new EF(args[0]);
            ret = bf.r().ToString();
        }

        return ret;
        
    }
}

}
