/*
 * Keeps two strings: a value held in a TagContext's Text, and an argument line built up by
 * appending pieces. The append methods add a single space before a new piece only when the line
 * already has text. MatchesValue compares a candidate with the stored value through
 * ByteConverter.EqualsIgnoreCase.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Timers;
using System.Web.Security;

namespace Ciphers {
    internal sealed partial class ArgumentList : CommandBase {
        private string text;

        private HtmlResponseWriter.TagContext record;

        public ArgumentList()
            : this("", "") {
        }

        /// <summary>
        /// b becomes the stored value and g the starting argument line; the parameterless
        /// constructor passes two empty strings.
        /// </summary>
        public ArgumentList(string b, string g) {
            this.record = new HtmlResponseWriter.TagContext();
            string obj = "";
            this.record.Text = obj;
            this.text = "";
            obj = b;
            this.record.Text = obj;
            this.text = g;
        }

        public void SetRecordValue(string b) {
            string obj = b;
            this.record.Text = obj;
        }

        public string GetRecordValue() {
            return this.record.Text;
        }

        public void SetText(string b) {
            this.text = b;
        }

        public string GetText() {
            return this.text;
        }

        /// <summary>
        /// An empty line takes b with no leading space, so appending "a" then "b" gives "a b" and
        /// never starts with a blank.
        /// </summary>
        public void AppendArgument(string b) {
            bool flag = AtomFeedWriter3.GetStringLength<string>(this.text, 'ˈ', 692) > 0;
            if (flag) {
                this.text = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(this.text, " ", 58, 65);
                this.text += b;
            } else {
                this.text += b;
            }
        }

        /// <summary>
        /// A false g joins b directly even when text exists; e.g. with text "-x" and b "y", g true
        /// gives "-x y" and g false gives "-xy".
        /// </summary>
        public void AppendOption(string b, bool g) {
            bool flag = AtomFeedWriter3.GetStringLength<string>(this.text, '§', 219) > 0 && g;
            if (flag) {
                this.text = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(this.text, " ", 165, 222);
                this.text += b;
            } else {
                this.text += b;
            }
        }

        public bool MatchesValue(string b) {
            return ByteConverter.EqualsIgnoreCase(b, this.record.Text);
        }

    }
}
