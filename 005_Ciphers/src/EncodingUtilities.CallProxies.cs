using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Ciphers {
    internal partial class EncodingUtilities {
        internal static byte[] EncodeUtf8(string text)
        {
            byte[] result = GetDotNetVersionString().GetBytes(text);
            return result;
        }

        internal static Encoding GetDotNetVersionString()
        {
            Encoding encoding = Md5Hasher.SelectEncoding(218, 'ý') as Encoding;
            return encoding;
        }
    }
}
