/*
 * Turns the attribute value into a file name: it cuts the value to 255 characters and replaces
 * each of nine reserved characters with an underscore. A value made only of dots becomes the same
 * number of underscores, e.g. ".." gives "__".
 */
namespace SqlFunctions {
    #region using

        using System;
        using System.Data.CData.MySQL;
        using System.IO;
        using System.Runtime.InteropServices;
		using System.Transactions;

    #endregion 
    
    internal class ToFileNameFormatter : FormatterBase, RssFormatterBase {
        public string Info() {
            string description = "<mirorel:info title='[rss:attr | tofilename()]' desc='Converts the attribute value to a valid file name. Replaces invalid characters with an underscore (_).'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><output desc='A valid file name.'/></mirorel:info>";
            return description;
        }
        public override string Format(string value, string[] parameters) {
            string name = value;
            char[] invalidChars = new char[]{'"', ':', '/', '*', '<', '>', '?', '\\', '|'};
            string result;
            // Null passes through as null. An empty string also lands in the all-dots branch,
            // since removing dots leaves it empty, and it comes back empty.
            if (name == null) {
                result = null;
            } else if (name.Replace(".", "") == "") {
                string underscores = "";
                for (int index = 0; index < name.Length; index++) {
                    underscores += '_';
                }
                result = underscores;
            } else {
                // Truncation happens before replacement, and each replaced character stays one
                // character long, so the result never exceeds 255 characters.
                if (name.Length > 255) {
                    name = StringUtil.Substring(name, 0, 255);
                }
                string cleaned = "";
                for (int index = 0; index < name.Length; index++) {
                    int charIndex;
                    // The inner loop ends with charIndex equal to the array length only when no
                    // reserved character matched. Example: "a:b?.txt" becomes "a_b_.txt".
                    for (charIndex = 0; charIndex < invalidChars.Length; charIndex++) {
                        if (name[index] == invalidChars[charIndex]) {
                            break;
                        }
                    }
                    if (charIndex == invalidChars.Length) {
                        cleaned += name[index];
                    } else {
                        cleaned += "_";
                    }
                }
                result = cleaned;
            }
            return result;
        }
    }
}
