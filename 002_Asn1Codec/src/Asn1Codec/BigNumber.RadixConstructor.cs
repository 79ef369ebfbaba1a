using System;
using System.Numerics;

namespace Asn1Codec
{
    internal sealed partial class BigNumber
    {
        /// <summary>The number written in base 2 to 36 (either case), with an optional leading minus.</summary>
        public BigNumber(string text, int radix)
        {
            BigInteger result = BigInteger.Zero;
            bool negative = text.StartsWith("-", StringComparison.Ordinal);
            for (int i = negative ? 1 : 0; i < text.Length; i++)
            {
                char c = char.ToLowerInvariant(text[i]);
                int digit = c >= '0' && c <= '9' ? c - '0' : (c >= 'a' && c <= 'z' ? c - 'a' + 10 : 36);
                if (digit >= radix)
                {
                    throw new FormatException("Bad digit in a base-" + radix + " number: " + text);
                }
                result = result * radix + digit;
            }
            this.value = negative ? -result : result;
        }
    }
}
