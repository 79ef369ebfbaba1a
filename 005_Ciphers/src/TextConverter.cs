/*
 * Wraps two conversions, one to a byte and one splitting a string, behind a key check: they run
 * only when the two short keys XOR to 24, and otherwise return a fixed fallback.
 */
using System;
using System.Data.Common;
using System.Data.SqlTypes;

using MelmeTro;

namespace Ciphers
{
    internal class TextConverter : ConversionBase
    {
        public TextConverter(int param) : base(param)
        {
        }

        public TextConverter(int param, string param2) : base(param, param2)
        {
        }

        public TextConverter(string param) : base(param)
        {
        }

        internal static byte ToByte<T>(
            T value,
            short key1,
            short key2)
        {
            // With keys 16 and 8, 16 ^ 8 = 24, so the difference is zero and the conversion runs;
            // any other pair returns early.
            if (((key1 ^ key2) - 24) != 0)
            {
                return 8;
            }
            return Convert.ToByte((object)value);
        }

        internal static string[] SplitString<T>(
            T value,
            string[] separators,
            StringSplitOptions options,
            short key1,
            short key2)
            where T : class
        {
            if (((key1 ^ key2) - 24) != 0)
            {
                // If the keys do not match, the caller's separators array is returned as the
                // result.
                return separators;
            }
            return ((string)(object)value).Split(separators, options);
        }
    }
}
