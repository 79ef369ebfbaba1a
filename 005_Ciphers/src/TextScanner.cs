/*
 * Splits a string into tokens at a delimiter character, ':' by default, ignoring delimiters inside
 * double quotes. The current token starts at position, and marker.KeyOffset counts how far it has
 * been scanned. ReadToken moves past the previous token; ReadRemainder returns everything after
 * the last token read.
 */
using MelmeTro;

namespace Ciphers {
    internal sealed class TextScanner {
        private string text;
        private int position;
        private RsaPublicKeyBlob.KeyMarker marker;
        public TextScanner() {
            marker = new RsaPublicKeyBlob.KeyMarker();
            char e = ':';
            marker.KeySymbol = e;
            this.position = 0;
            int g = 0;
            marker.KeyOffset = g;
        }
        public void SetText(string value) {
            this.position = 0;
            marker.KeyOffset = 0;
            text = value;
        }
        public void SetDelimiter(char delimiter) {
            marker.KeySymbol = delimiter;
        }
        public bool HasMore() {
            if (StringUtil2.IsNullOrEmpty(text)) {
                return false;
            }
            return this.position + marker.KeyOffset < AtomFeedWriter3.GetStringLength<string>(text, '\u0380', 1020);
        }
        public string ReadToken() {
            string token = "";
            bool quoted = false;
            // The previous call left KeyOffset one past its delimiter, so this skips both the
            // previous token and its delimiter.
            this.position += marker.KeyOffset;
            marker.KeyOffset = 0;
            while (this.position + marker.KeyOffset < AtomFeedWriter3.GetStringLength<string>(text, 'ɿ', 515)) {
                char current = KeyParser.GetCharAt<string>(text, this.position + marker.KeyOffset, 407, 'Ƒ');
                // Quote characters toggle quoting and stay in the token.
                if (current == '"') {
                    quoted = !quoted;
                }
                // Example: "a:b:c" gives "a", then "b", and ReadRemainder then returns "c". A
                // delimiter at the current position gives an empty token.
                if (current == marker.KeySymbol && !quoted) {
                    if (marker.KeyOffset > 0) {
                        token = ByteConverter.Substring(text, this.position, this.position + marker.KeyOffset);
                    }
                    marker.KeyOffset++;
                    return token;
                }
                marker.KeyOffset++;
            }
            if (marker.KeyOffset > 0) {
                token = ByteConverter.Substring(text, this.position, this.position + marker.KeyOffset);
            }
            return token;
        }
        public string ReadRemainder() {
            if (this.position + marker.KeyOffset >= AtomFeedWriter3.GetStringLength<string>(text, 'd', 24)) {
                return "";
            }
            return ByteConverter.SubstringFromIndex(text, this.position + marker.KeyOffset);
        }
    }
}
