/*
 * Wraps the attribute value in an HTML named anchor whose name comes from the first parameter.
 * Info returns the usage metadata, and Format builds the markup from five concatenated parts.
 */
namespace SqlFunctions {
    #region using

        using System;
        using System.Data.CData.MySQL;
		using System.Transactions;

    #endregion 
    
    internal class AnchorFormatter : FormatterBase, RssFormatterBase {
        public string Info() {
            string description = "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "(url)]' desc='Creates a named anchor.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><input name='url' desc='The location of the resource.' required='true' /> <output desc='The named anchor.' /></mirorel:info>";
            return description;
        }
        public override string Format(string value, string[] parameters) {
            string result;
            // Only parameters[0] is read and any extra parameters are ignored. An empty array
            // fails here with a NamedException tagged with this formatter's type name.
            bool hasParameter = parameters.Length >= 1;
            if (!hasParameter) {
                throw new NamedException(Utilities.GetTypeName(this), "You must set one parameter.");
            }
            string[] parts = new string[5];
            parts[0] = "<a name=\"";
            parts[1] = parameters[0];
            parts[2] = "\">";
            parts[3] = value;
            parts[4] = "</a>";
            result = System.String.Concat(parts);
            return result;
        }
    }
}
