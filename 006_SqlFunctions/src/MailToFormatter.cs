/*
 * Builds a mailto hyperlink around the attribute value. The first parameter is the recipient, and
 * an optional second parameter adds a subject query. The address is HTML-encoded for the
 * attribute, while the subject is percent-encoded as URI data.
 */
namespace SqlFunctions {
    #region using

        using System;
        using System.Data.CData.MySQL;
		using System.Transactions;

    #endregion 
    
    internal class MailToFormatter : FormatterBase, RssFormatterBase {
        public string Info() {
            string description = "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "(email[, subject])]' desc='Creates a mail-to link to the email address specified by the parameter. The text represented by the attribute value is displayed as a hyperlink.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><input name='email' desc='The email address of the recipient.' required='true' /><input name='subject' desc='The optional default subject to use for the email.' /><output desc='The text represented by the attribute value displayed as a hyperlink.' /></mirorel:info>";
            return description;
        }
        public override string Format(string value, string[] parameters) {
            string result;
            // At least one parameter is required; an empty array throws a NamedException.
            bool check = parameters.Length >= 1;
            if (!check) {
                throw new NamedException(Utilities.GetTypeName(this), "You must set at least one parameter.");
            }
            // check is true for exactly one parameter, which selects the five-part link without a
            // subject. Two or more parameters select the seven-part form, and anything past the
            // second is ignored.
            check = parameters.Length <= 1;
            string[] parts;
            if (!check) {
                parts = new string[7];
                parts[0] = "<a href=\"mailto:";
                parts[1] = System.Net.WebUtility.HtmlEncode(parameters[0]);
                parts[2] = "?subject=";
                // A null subject becomes empty, giving "?subject=" with no text. Example: "Hi
                // there" is written as Hi%20there.
                parts[3] = System.Uri.EscapeDataString(parameters[1] ?? System.String.Empty);
                parts[4] = "\">";
                parts[5] = value;
                parts[6] = "</a>";
                result = System.String.Concat(parts);
            } else {
                parts = new string[5];
                parts[0] = "<a href=\"mailto:";
                parts[1] = System.Net.WebUtility.HtmlEncode(parameters[0]);
                parts[2] = "\">";
                parts[3] = value;
                parts[4] = "</a>";
                result = System.String.Concat(parts);
            }
            return result;
        }
    }
}
