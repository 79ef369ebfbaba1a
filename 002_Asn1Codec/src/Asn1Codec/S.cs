using System.Text;

namespace Asn1Codec
{
    internal static partial class S
    {
        /// <summary>
        /// The text of a NUL-terminated key as its licence provider stores it
        /// (Encoding.Default.GetBytes(key + "\0")): the bytes before the first NUL.
        /// </summary>
        internal static string P(byte[] data, int offset, int count)
        {
            int end = System.Array.IndexOf(data, (byte)0, offset, count);
            return Encoding.Default.GetString(data, offset, (end < 0 ? offset + count : end) - offset);
        }
    }
}
