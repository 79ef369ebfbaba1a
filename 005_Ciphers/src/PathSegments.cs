namespace Ciphers {
    using System;

    /// <summary>
    /// Splits a text into tokens at any of the delimiter characters; empty tokens are skipped.
    /// </summary>
    internal sealed class PathSegments {

        private string text;
        private string delimiters;
        private int position;

        public PathSegments(string text, string delimiters) {
            this.text = text == null ? "" : text;
            this.delimiters = delimiters;
            this.position = 0;
        }

        // true while a token is left
        public bool D() {
            SkipDelimiters();
            return position < text.Length;
        }

        // the next token
        public string M() {
            SkipDelimiters();
            if (position >= text.Length) {
                throw new InvalidOperationException("No more tokens.");
            }
            int start = position;
            while (position < text.Length && delimiters.IndexOf(text[position]) < 0) {
                position++;
            }
            return text.Substring(start, position - start);
        }

        public bool HasNext() {
            return D();
        }

        public string Next() {
            return M();
        }

        private void SkipDelimiters() {
            while (position < text.Length && delimiters.IndexOf(text[position]) >= 0) {
                position++;
            }
        }

        internal static object I<T0>(T0 text, int key1, int key2) where T0 : class {
            return Convert.FromBase64String((string)(object)text);
        }
    }
}
