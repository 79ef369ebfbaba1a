namespace Asn1Codec
{
    internal partial class BufferHelper
    {
        /// <summary>Stores the low count bytes of value into buffer at offset, big-endian (what Gs reads back).</summary>
        internal static void F(long value, byte[] buffer, int offset, int count)
        {
            for (int i = count - 1; i >= 0; i--)
            {
                buffer[offset + i] = (byte)value;
                value >>= 8;
            }
        }
        /// <summary>Stores the low count bytes of value little-endian (what GB reads back).</summary>
        internal static void d(long value, byte[] buffer, int offset, int count)
        {
            for (int i = 0; i < count; i++, value >>= 8) buffer[offset + i] = (byte)value;
        }
    }
}
