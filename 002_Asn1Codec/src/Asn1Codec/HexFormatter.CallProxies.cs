using System;

namespace Asn1Codec
{
    internal sealed partial class HexFormatter
    {
        internal static string ToBaseString(long value, int toBase, int first, int second)
        {
            // toBase must be 2, 8, 10 or 16, or ArgumentException is thrown. Other bases render
            // negatives as two's complement, so -1 in base 16 is "ffffffffffffffff".
            return Convert.ToString(value, toBase);
        }
    }
}
