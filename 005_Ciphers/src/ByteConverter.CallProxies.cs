using System;
using System.Globalization;
using System.Text;

namespace Ciphers {
    internal partial class ByteConverter {
        public static string Substring(string text, int start, int end)
        {
            return text.Substring(start, end - start);
        }
    }
}
