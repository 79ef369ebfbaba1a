using System.Text;

namespace SqlFunctions
{
    /// <summary>
    /// A session's text settings: the charset mode (1 for the double-byte code page 932, else 0) and
    /// the encoding that turns its text into bytes and back (the platform's when none is named, or
    /// UTF-8 when the session asks for it).
    /// </summary>
    internal sealed class ConfigValues
    {
        private readonly bool utf8Default;
        private int charsetMode;
        private string encodingName = "";

        public ConfigValues(bool utf8Default)
        {
            this.utf8Default = utf8Default;
        }

        public void E(int mode)
        {
            charsetMode = mode;
        }

        public int q()
        {
            return charsetMode;
        }

        public void R(string encoding)
        {
            encodingName = encoding ?? "";
        }

        public string y()
        {
            return encodingName;
        }

        /// <summary>The encoding in force.</summary>
        public Encoding B()
        {
            if (encodingName.Length > 0)
                return Encoding.GetEncoding(encodingName);
            return utf8Default ? new UTF8Encoding(false) : Encoding.Default;
        }

        public byte[] q(string text)
        {
            return B().GetBytes(text);
        }

        public string m(byte[] data)
        {
            return B().GetString(data);
        }
    }
}
