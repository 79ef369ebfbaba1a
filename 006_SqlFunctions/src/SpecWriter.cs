using System.Text;

namespace SqlFunctions
{
    /// <summary>
    /// A text builder with chained appends, as the header, token-log and markup code use it.
    /// </summary>
    internal sealed class SpecWriter
    {
        private readonly StringBuilder buffer;

        public SpecWriter()
        {
            buffer = new StringBuilder();
        }

        public SpecWriter(int capacity)
        {
            buffer = new StringBuilder(capacity);
        }

        public SpecWriter(string value)
        {
            buffer = new StringBuilder(value);
        }

        public SpecWriter wb(string value)
        {
            buffer.Append(value);
            return this;
        }

        public SpecWriter wb(char value)
        {
            buffer.Append(value);
            return this;
        }

        public SpecWriter wb(object value)
        {
            buffer.Append(value);
            return this;
        }

        public SpecWriter Append(string value)
        {
            return wb(value);
        }

        /// <summary>The length of the text.</summary>
        public int J()
        {
            return buffer.Length;
        }

        /// <summary>Cuts the text to the length (0 empties it).</summary>
        public void q(int length)
        {
            buffer.Length = length;
        }

        public string P()
        {
            return buffer.ToString();
        }

        public string GetText()
        {
            return buffer.ToString();
        }

        public override string ToString()
        {
            return buffer.ToString();
        }
    }
}
