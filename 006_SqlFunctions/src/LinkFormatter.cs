/*
 * Renders the attribute value as a hyperlink whose href is the first parameter. The href is
 * HTML-encoded, so quotes or angle brackets in it cannot break out of the attribute.
 */
namespace SqlFunctions {
    #region using

        using System;
        using System.Data.CData.MySQL;
		using System.Transactions;

    #endregion 
    
    internal class LinkFormatter : FormatterBase, RssFormatterBase {
        public string Info() {
            string description = "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "(url)]' desc='Creates a link to the resource specified by the parameter. The text represented by the attribute value is displayed as a hyperlink.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><input name='url' desc='The location of the resource.' required='true' /> <output desc='The text represented by the attribute value displayed as a hyperlink.' /></mirorel:info>";
            return description;
        }
        public override string Format(string value, string[] parameters) {
            string result;
            // Only parameters[0] is read. An empty array raises a NamedException before any markup
            // is built.
            bool hasParameter = parameters.Length >= 1;
            if (!hasParameter) {
                throw new NamedException(Utilities.GetTypeName(this), "You must set one parameter.");
            }
            string[] parts = new string[5];
            parts[0] = "<a href=\"";
            // Example: a parameter of a"b is written into the href as a&quot;b.
            parts[1] = System.Net.WebUtility.HtmlEncode(parameters[0]);
            parts[2] = "\">";
            // The attribute value goes between the tags exactly as received.
            parts[3] = value;
            parts[4] = "</a>";
            result = System.String.Concat(parts);
            return result;
        }
    }
}
