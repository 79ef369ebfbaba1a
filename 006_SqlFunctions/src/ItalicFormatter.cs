/*
 * Wraps the attribute value in i tags and ignores all parameters; a null value yields just the
 * empty tag pair, because concatenation treats null as empty.
 */
namespace SqlFunctions {
    #region using

        using System.Data.CData.MySQL;
		using System.Transactions;

    #endregion 
    
    internal class ItalicFormatter : FormatterBase, RssFormatterBase {
        /// <summary>
        /// The usage title is built from the runtime type name.
        /// </summary>
        public string Info() {
            string description = "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "()]' desc='Renders the text represented by the attribute value in italics.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><output desc='The text rendered in italic typeface.' /></mirorel:info>";
            return description;
        }
        public override string Format(string value, string[] parameters) {
            string result = "<i>" + value + "</i>";
            return result;
        }
    }
}
