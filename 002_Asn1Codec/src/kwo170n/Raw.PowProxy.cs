using System;

namespace kwo170n
{
    internal sealed partial class Raw
    {
        internal static double d(double baseValue, double exponent, short keyA, char keyB)
        {
            return Math.Pow(baseValue, exponent);
        }
    }
}
