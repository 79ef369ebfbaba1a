/*
 * HMAC over RIPEMD160, built through HmacAlgorithmBase. Two unrelated static helpers sit alongside
 * it: one rounds a double up with Math.Ceiling, and one searches an ArrayList from startIndex.
 */
using System;

namespace Asn1Codec
{
internal sealed class RoundingHelper : HmacAlgorithmBase
{
    public RoundingHelper() : this(default(byte[]))
    {
    }

    public RoundingHelper(byte[] key) : base("RIPEMD160", key)
    {
    }

    internal static double ComputeScaled(double value, char key1, int key2)
    {
        return Math.Ceiling(value);
    }

    internal static int IndexOfValue<T0, T1>(T1 list, T0 value, int startIndex, int key1, short key2) where T1 : System.Collections.ArrayList
    {
        // Returns the index of the boxed value, searching from startIndex onward, or -1 if it is
        // not found.
        return list.IndexOf((object)value, startIndex);
    }
}
}
