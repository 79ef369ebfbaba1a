namespace Asn1Codec
{
    /// <summary>
    /// Splits a text at any of a set of delimiter characters: v(text, delimiters) starts, r() tells
    /// whether a token is left, c() gives it. Empty tokens (two delimiters in a row, or one at
    /// either end) are skipped unless x(false) was called.
    /// </summary>
    internal sealed class Tokenizer2
    {
        private string text = "";
        private string delimiters = "";
        private int position;
        private bool skipEmpty = true;
        private bool ended;

        public void v(string value, string delimiterChars)
        {
            text = value ?? "";
            delimiters = delimiterChars ?? "";
            position = 0;
            ended = false;
        }

        public void x(bool skip)
        {
            skipEmpty = skip;
        }

        public bool r()
        {
            if (ended)
            {
                return false;
            }
            if (!skipEmpty)
            {
                return true;
            }
            while (position < text.Length && delimiters.IndexOf(text[position]) >= 0)
            {
                position++;
            }
            return position < text.Length;
        }

        public string c()
        {
            if (!r())
            {
                return null;
            }
            int start = position;
            while (position < text.Length && delimiters.IndexOf(text[position]) < 0)
            {
                position++;
            }
            string token = text.Substring(start, position - start);
            if (position < text.Length)
            {
                position++;
            }
            else
            {
                ended = true;
            }
            return token;
        }
    }
}
