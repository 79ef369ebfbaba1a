using System;

namespace Asn1Codec
{
    internal partial class BufferHelper
    {
        /// <summary>The count bytes at offset read as a big-endian unsigned number.</summary>
        internal static int a(byte[] data, int offset, int count)
        {
            int value = 0;
            for (int i = 0; i < count; i++) value = (value << 8) | data[offset + i];
            return value;
        }
        /// <summary>The bytes in the given encoding (8 = hex), as Encode gives them.</summary>
        internal static byte[] r(int encoding, byte[] data, bool unused) { return x(encoding, data); }
    }
}
