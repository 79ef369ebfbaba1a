namespace kwo170n
{
    internal sealed partial class EdL
    {
        /// <summary>
        /// A decimal in a .NET number format. code and tag are not used.
        /// </summary>
        internal static string Y<T0>(ref decimal number, T0 format, int code, int tag) where T0 : class
        {
            return number.ToString((string)(object)format);
        }
    }
}
