using System.Text;

namespace Asn1Codec
{
    internal partial class BufferHelper
    {
        /// <summary>The low count bytes of value, big-endian.</summary>
        internal static byte[] F(int value, int count) { return hE(value, count); }
        internal static string r(byte[] data, int offset, int count, string charset) { return Encoding.GetEncoding(charset).GetString(data, offset, count); }
    }
}
