namespace Asn1Codec
{
    internal partial class BufferHelper
    {
        /// <summary>The value in hexadecimal, two digits for each of the bytes given (a hex dump's offset and byte columns).</summary>
        internal static string U(long value, int bytes, bool upper)
        {
            return ToHexString(value, bytes * 2, upper);
        }
    }
}
