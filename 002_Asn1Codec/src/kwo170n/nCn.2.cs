using System;
using System.Globalization;

namespace kwo170n
{
    public partial class nCn
    {
        /// <summary>
        /// decimal.TryParse with the given styles and format provider. code and tag are not used.
        /// </summary>
        internal static bool L<T0, T1>(T1 text, NumberStyles styles, T0 provider, ref decimal number, int code, int tag) where T0 : IFormatProvider where T1 : class
        {
            return decimal.TryParse((string)(object)text, styles, provider, out number);
        }
    }
}
