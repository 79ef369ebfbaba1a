using System;
using System.Text;

namespace SqlFunctions
{
    /// <summary>
    /// A growable text buffer used by the MySQL client for SQL text, option names and the login
    /// scramble. Bytes are held one char per byte (ISO-8859-1), so bytes appended with E/l come back
    /// unchanged from h().
    /// </summary>
    internal sealed class SqlBuilder2
    {
        private StringBuilder text = new StringBuilder();

        /// <summary>
        /// Replaces the text; returns its new length.
        /// </summary>
        public int Set(string value)
        {
            text.Length = 0;
            text.Append(value);
            return text.Length;
        }

        public void Append(string value)
        {
            text.Append(value);
        }

        public void AppendNumber(int value)
        {
            text.Append(value);
        }

        public void Clear()
        {
            text.Length = 0;
        }

        public string GetText()
        {
            return text.ToString();
        }

        public int GetLength()
        {
            return text.Length;
        }

        public bool EqualsIgnoreCase(string value)
        {
            return string.Equals(text.ToString(), value, StringComparison.OrdinalIgnoreCase);
        }

        public bool Matches(string value)
        {
            return EqualsIgnoreCase(value);
        }

        // Short names, as the protocol helpers call them.

        public void h(string value)
        {
            Set(value);
        }

        public string P()
        {
            return GetText();
        }

        public void E(string value)
        {
            Append(value);
        }

        public void E(byte[] data, int count)
        {
            for (int i = 0; i < count; i++)
                text.Append((char)data[i]);
        }

        public void l(byte[] data, int count)
        {
            E(data, count);
        }

        public void l()
        {
            Clear();
        }

        public byte[] h()
        {
            byte[] data = new byte[text.Length];
            for (int i = 0; i < data.Length; i++)
                data[i] = (byte)text[i];
            return data;
        }

        public int S()
        {
            return text.Length;
        }

        public bool q(string prefix)
        {
            return text.ToString().StartsWith(prefix, StringComparison.Ordinal);
        }

        public void D()
        {
            Set(text.ToString().ToUpperInvariant());
        }

        public bool a(string value)
        {
            return text.ToString().Equals(value);
        }

        public void W(int start, int length)
        {
            Set(text.ToString().Substring(start, length));
        }

        public override string ToString()
        {
            return text.ToString();
        }
    }
}
